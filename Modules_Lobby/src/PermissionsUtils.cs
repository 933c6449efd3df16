/*
 * Reports whether photo write access is granted. When the state is DontNotice, it shows a dialog
 * whose confirm action opens the app settings.
 */
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    public class PermissionsUtils
    {
        public static bool CheckWritePhotoPermission()
        {
            PermissionState state = PermissionsState.GetWritePhotoPermissionState();

            // Returns false here even if the user goes on to grant access in settings, so callers
            // need to check again.
            if (state == PermissionState.DontNotice)
            {
                //显示
                var data = new UIDialogNormalData();
                UIDialogNormal.Show(Language.GetText("Common.setSDCardReadOrWrite", true), () =>
                {
                    PermissionsState.OpenAppSettings();
                }, null);
                return false; //不再提示
            }

            return state == PermissionState.Authorized || state == PermissionState.Temporary;
        }

        public static bool CheckReadPhotoPermission()
        {
            // Read access is always reported as allowed.
            return true;
        }
    }
}
