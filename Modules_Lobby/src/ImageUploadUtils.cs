/*
 * Reads an image file and uploads it as the form field "upload", labeled image/png, to the CDN
 * address for funcType through a started coroutine.
 */
using ValleZo;
using System.IO;
using UnityEngine;

namespace Modules_Lobby
{
    public class ImageUploadUtils
    {
		public static void UploadImage(string path, ImageUploadFuncType funcType, HTTPCallback uploadImageCallback)
		{
			byte[] fileData = File.ReadAllBytes(path);
			// Takes the text after the last '/' as the file name.
			string[] array = path.Split('/');
			string fileName = array[array.Length - 1];

			Debug.Log("[Chat ImagePicked] fileName = " + fileName);

			string uploadPath = NetUtils.FormatUploadCdnUrl("upload/" + funcType);
			WWWForm wWWForm = new WWWForm();
			wWWForm.AddField("type", funcType.ToString());
			wWWForm.AddBinaryData("upload", fileData, fileName, "image/png");
			CoroutineProxy.Start(HTTP.UploadImage(uploadPath, wWWForm, uploadImageCallback));
		}
    }
}
