/*
 * Renders a playing-card face off-screen into a Texture2D for sharing. A static capture camera and
 * a static capture canvas are created on first use and then reused. The camera is cloned from the
 * content canvas camera and sees only the Capture layer. The canvas is bound to that camera in
 * ScreenSpaceCamera mode. For each card, MakePokerTexture2D does four things: it places temporary
 * Image objects on the canvas, renders the camera into a RenderTexture, copies the pixels into a
 * new texture, and destroys the temporary objects before returning.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{

    /// <summary>
    /// 截取扑克牌 用于分享
    /// </summary>
    public static class Capture
    {
        /// <summary>
        /// Built by GetCaptureCamera and kept for later calls. Unity reports a destroyed object as
        /// equal to null, so a destroyed camera is rebuilt on the next call.
        /// </summary>
        private static Camera _captureCamera;
        private static Canvas _captureCanvas;
        
        /// <summary>
        /// Cloning the content canvas camera gives the capture camera the same projection settings.
        /// The culling mask and the clear colour with zero alpha then make sure that only the card
        /// pieces are drawn and that every pixel outside them stays transparent.
        /// </summary>
        public static Camera GetCaptureCamera()
        {
            if (_captureCamera == null)
            {
                var canvas = CanvasSingleton.GetCanvas();
                Camera drawCamera = CanvasSingleton.GetContentCanvasCamera();
                var drawCameraOb = UnityEngine.Object.Instantiate(drawCamera.gameObject) ;
                drawCameraOb.transform.SetParent(canvas.transform);
                drawCameraOb.name = "CaptureCamera";
                _captureCamera = drawCameraOb.GetComponent<Camera>();
                _captureCamera.cullingMask = 1 << (int) LayerType.Capture;
                _captureCamera.depth = -1;
                _captureCamera.clearFlags = CameraClearFlags.Color;
                _captureCamera.backgroundColor = new Color32(0x00,0x00,0x00,0x00);
                
                
                // GetCaptureCanvas may create the canvas at this point. Binding it to this camera
                // and putting it on the Capture layer matches the culling mask set above.
                var screenCanvas = GetCaptureCanvas();
                screenCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                screenCanvas.worldCamera = _captureCamera;
                screenCanvas.gameObject.layer = (int) LayerType.Capture;

                // Renders once into a throwaway texture, which leaves the camera with no target
                // until a capture assigns one.
                initCamera(_captureCamera, screenCanvas);
            }
            return _captureCamera;
        }


        /// <summary>
        /// Creates the canvas as a child of the main canvas. The scaler uses a 1280x720 reference
        /// with matchWidthOrHeight set to 1, so canvas units follow screen height only.
        /// planeDistance sets how far in front of the camera the canvas plane sits once
        /// ScreenSpaceCamera mode is applied.
        /// </summary>
        public static Canvas GetCaptureCanvas()
        {
            if (_captureCanvas == null)
            {
                var canvas = CanvasSingleton.GetCanvas();
                GameObject obj = new GameObject();
                _captureCanvas = obj.AddComponent(typeof(Canvas)) as Canvas;
                _captureCanvas.name = "CaptureCanvas";
                obj.transform.SetParent(canvas.transform);
                _captureCanvas.planeDistance = 200;
                var cs = obj.AddComponent(typeof(UnityEngine.UI.CanvasScaler)) as UnityEngine.UI.CanvasScaler;
                cs.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
                cs.referenceResolution = new Vector2(1280, 720);
                cs.screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                cs.matchWidthOrHeight = 1.0f;
                cs.referencePixelsPerUnit = 100;
            }
            return _captureCanvas;
        }

        /// <summary>
        /// Pip layout for one card value. posList stores flattened (x, y) ratio pairs, and
        /// revertList stores one flag per pip in the same order. A true flag draws the pip at
        /// rotation 0, and a false flag rotates it 180 degrees.
        /// </summary>
        private class PokerVarietyPosInfo
        {
            public List<float> posList;
            public List<bool> revertList;
        }
        
        /// <summary>
        /// Corner insets as fractions of the card size. PokerValueTop places the rank sprite from
        /// both edges. PokerVarietyTop is the vertical offset of the small suit mark below it.
        /// </summary>
        private const float PokerValueTop = 0.103f;
        private const float PokerVarietyTop = 0.225f;
        private static Dictionary<int, Texture2D> _pokerCache = new Dictionary<int, Texture2D>();
        /// <summary>
        /// Each PokerVarietyPosN table holds N pips as x, y fractions measured from the card's
        /// top-left corner, with y growing downward. Each Pos list has exactly twice as many
        /// entries as its Reverts list. In every table, pips above the middle or on it are upright
        /// and pips below it are flipped; for 2, the pip at (0.5, 0.214) is upright and the pip at
        /// (0.5, 0.786) is flipped.
        /// </summary>
        private static List<float> PokerVarietyPos2 = new List<float>{0.5f, 0.214f, 0.5f, 0.786f};
        private static List<bool> PokerVarietyReverts2 = new List<bool> {true, false};
        private static List<float> PokerVarietyPos3 = new List<float>{0.5f, 0.214f, 0.5f, 0.5f, 0.5f, 0.786f};
        private static List<bool> PokerVarietyReverts3 = new List<bool> {true, true, false};
        private static List<float> PokerVarietyPos4 = new List<float>{0.285f, 0.214f, 0.715f, 0.214f, 0.285f, 0.786f, 0.715f, 0.786f};
        private static List<bool> PokerVarietyReverts4 = new List<bool> {true, true, false, false};
        private static List<float> PokerVarietyPos5 = new List<float>{0.285f, 0.214f, 0.715f, 0.214f, 0.5f, 0.5f, 0.285f, 0.786f, 0.715f, 0.786f};
        private static List<bool> PokerVarietyReverts5 = new List<bool> {true, true, true, false, false};
        private static List<float> PokerVarietyPos6 = new List<float>{0.285f, 0.214f, 0.715f, 0.214f, 0.285f, 0.5f, 0.715f, 0.5f, 0.285f, 0.786f, 0.715f, 0.786f};
        private static List<bool> PokerVarietyReverts6 = new List<bool> {true, true, true, true, false, false};
        private static List<float> PokerVarietyPos7 = new List<float>{0.285f, 0.214f, 0.715f, 0.214f, 0.5f, 0.358f, 0.285f, 0.5f, 0.715f, 0.5f, 0.285f, 0.786f, 0.715f, 0.786f};
        private static List<bool> PokerVarietyReverts7 = new List<bool> {true, true, true, true, true, false, false};
        private static List<float> PokerVarietyPos8 = new List<float>{0.285f, 0.214f, 0.715f, 0.214f, 0.5f, 0.358f, 0.285f, 0.5f, 0.715f, 0.5f, 0.5f, 0.642f, 0.285f, 0.786f, 0.715f, 0.786f};
        private static List<bool> PokerVarietyReverts8 = new List<bool> {true, true, true, true, true, false, false, false};
        private static List<float> PokerVarietyPos9 = new List<float>{0.285f, 0.214f, 0.715f, 0.214f, 0.285f, 0.404f, 0.715f, 0.404f, 0.285f, 0.595f, 0.715f, 0.595f, 0.285f, 0.786f, 0.715f, 0.786f, 0.5f, 0.5f};
        private static readonly List<bool> PokerVarietyReverts9 = new List<bool> {true, true, true, true, false, false, false, false, true};
        private static readonly List<float> PokerVarietyPos10 = new List<float>{0.285f, 0.214f, 0.715f, 0.214f, 0.285f, 0.404f, 0.715f, 0.404f, 0.285f, 0.595f, 0.715f, 0.595f, 0.285f, 0.786f, 0.715f, 0.786f, 0.5f, 0.358f, 0.5f, 0.642f};
        private static readonly List<bool> PokerVarietyReverts10 = new List<bool> {true, true, true, true, false, false, false, false, true, false};  

       

        
        /// <summary>
        /// SetupScaleParams multiplies the fields of info in place. Passing the same info object
        /// again applies the scale a second time; for example, scale 0.5 twice turns a valueScale
        /// of 1 into 0.25. The output size is the background texture size times scale, so a 200x300
        /// background at scale 0.5 gives a 100x150 card.
        /// </summary>
        public static Texture2D MakePokerTexture2D(int value, CapturePokerSpriteInfo info)
        {
            info.SetupScaleParams();
            var width = (int) (info.background.texture.width * info.scale);
            var height = (int) (info.background.texture.height * info.scale);

            List<GameObject> goArr = new List<GameObject>();
            Camera captureCam = GetCaptureCamera();
            var captureCanvas = GetCaptureCanvas();
            var captureCanvasTransform = captureCanvas.transform;
            // All positions are local to the canvas centre. The background sits at the origin, so
            // the card spans -width/2 to width/2 horizontally.
            goArr.Add(makeImage(info.background, Vector2.zero, captureCanvasTransform, 0, info.scale));
            // width/2 is integer division. For a 100x150 card, the rank goes at (-50 + 10.3, 75 -
            // 15.45) = (-39.7, 59.55), and the second copy mirrors it to the bottom-right, turned
            // 180 degrees.
            Vector2 valuePos = new Vector2(-width/2 + PokerValueTop*width, height/2 - PokerValueTop*height);
            goArr.Add(makeImage(info.valueSprite, valuePos, captureCanvasTransform, 0, info.valueScale));
            Vector2 value2Pos = new Vector2(width/2 - PokerValueTop*width, -height/2 + PokerValueTop*height);
            goArr.Add(makeImage(info.valueSprite, value2Pos, captureCanvasTransform, 180, info.valueScale));
            // The small suit mark shares the rank's x inset but drops by 0.225 of the height; for
            // height 150 its y is 75 - 33.75 = 41.25.
            Vector2 var1Pos = new Vector2(-width/2 + PokerValueTop*width, height/2 - PokerVarietyTop*height);
            goArr.Add(makeImage(info.varietySprite, var1Pos, captureCanvasTransform, 0, info.varietySmallScale));
            Vector2 var2Pos = new Vector2(width/2 - PokerValueTop*width, -height/2 + PokerVarietyTop*height);
            goArr.Add(makeImage(info.varietySprite, var2Pos, captureCanvasTransform, 180, info.varietySmallScale));
            // Values above 10 and the value 1 get one centred figure sprite at varietyManScale.
            // Values 2 to 10 are drawn as pips from the tables instead.
            if (value > 10 || value == 1)
            {
                goArr.Add(makeImage(info.varietyManSprite, Vector2.zero, captureCanvasTransform, 0, info.varietyManScale));
            }
            else
            {   
                PokerVarietyPosInfo posInfo = GetPokerVarietyPosList(value);
                for (var i = 0; i < posInfo.revertList.Count; i++)
                {
                    float rotation = posInfo.revertList[i]? 0 : 180;
                    var listVar1Index = i*2;
                    var xRate = posInfo.posList[listVar1Index];
                    var yRate = posInfo.posList[listVar1Index+1];
                    // Converts a pip ratio to canvas coordinates. On a 100x150 card, the pip
                    // (0.285, 0.214) lands at (-50 + 28.5, 75 - 32.1) = (-21.5, 42.9).
                    Vector2 posvar = new Vector2(-width/2 + xRate*width, height/2 - yRate*height);
                    goArr.Add(makeImage(info.varietySprite, posvar, captureCanvasTransform, rotation, info.varietyBigScale));
                }
            }
            
            // Creates a card-sized render target with no depth buffer. ReadPixels reads from
            // RenderTexture.active, so active has to point at this texture before the copy below.
            RenderTexture tex = new RenderTexture(width, height, 0);
            tex.dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
            tex.wrapMode = TextureWrapMode.Clamp;
            captureCam.targetTexture = tex;
            RenderTexture.active = tex;
            captureCam.Render();
         
            // Copies width x height pixels from the bottom-left of the active target into a
            // non-mipmapped RGBA32 texture, and Apply uploads them. Clearing targetTexture and
            // active afterwards lets later frames render normally before the render texture is
            // destroyed.
            Texture2D durTex = new Texture2D(width, height,TextureFormat.RGBA32,false);
            durTex.ReadPixels(new Rect(new Vector2(0,0), new Vector2(width, height)),0,0);
            durTex.Apply(); 
            captureCam.targetTexture = null;
            RenderTexture.active = null;
            UnityEngine.Object.Destroy(tex);

            // DestroyImmediate removes the pieces at once instead of at the end of the frame.
            // Without that, a second capture in the same frame would also draw this card's pieces.
            for (var i = 0; i < goArr.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(goArr[i], true);
            }

            goArr.Clear();           
            return durTex;
        }

        /// <summary>
        /// Does one render into a 100x100 temporary texture, then detaches it and destroys it.
        /// </summary>
        static void initCamera(Camera cm, Canvas cv)
        {
            RenderTexture tempTex = new RenderTexture(100, 100, 0);
            cm.targetTexture = tempTex;
            cm.Render();
            RenderTexture.active = tempTex;
            cm.targetTexture = null;
            RenderTexture.active = null;
            UnityEngine.Object.Destroy(tempTex);
        }

        /// <summary>
        /// SetNativeSize sizes the image to the sprite's pixel size, so scale multiplies the native
        /// size. The position is set after parenting, which makes it local to the canvas. A
        /// rotation of 180 about Z turns the sprite upside down.
        /// </summary>
        private static GameObject makeImage(Sprite sp, Vector2 pos, Transform parent, float rotation, float scale = 1.0f)
        {           
            GameObject obj = new GameObject();
            UnityEngine.UI.Image image = obj.AddComponent(typeof(UnityEngine.UI.Image)) as UnityEngine.UI.Image;
            image.sprite = sp;
            obj.transform.SetParent(parent);
            image.SetNativeSize();
            obj.transform.localPosition = new Vector3(pos.x, pos.y);
            obj.transform.localScale = Vector3.one * scale;
            obj.transform.localRotation = Quaternion.Euler(0, 0, rotation);
            return obj;
        }

        /// <summary>
        /// Returns references to the shared static tables, so callers must not change the lists.
        /// Values other than 2 to 10 leave both fields null.
        /// </summary>
        private static PokerVarietyPosInfo GetPokerVarietyPosList(int value)
        {
            PokerVarietyPosInfo info = new PokerVarietyPosInfo();
            if (value == 2)
            {
                info.posList = PokerVarietyPos2;
                info.revertList = PokerVarietyReverts2;
            }
            else if (value == 3)
            {
                info.posList = PokerVarietyPos3;
                info.revertList = PokerVarietyReverts3;
            }
            else if (value == 4)
            {
                info.posList = PokerVarietyPos4;
                info.revertList = PokerVarietyReverts4;
            }
            else if (value == 5)
            {
                info.posList = PokerVarietyPos5;
                info.revertList = PokerVarietyReverts5;
            }
            else if (value == 6)
            {
                info.posList = PokerVarietyPos6;
                info.revertList = PokerVarietyReverts6;
            }
            else if (value == 7)
            {
                info.posList = PokerVarietyPos7;
                info.revertList = PokerVarietyReverts7;
            }
            else if (value == 8)
            {
                info.posList = PokerVarietyPos8;
                info.revertList = PokerVarietyReverts8;
            }
            else if (value == 9)
            {
                info.posList = PokerVarietyPos9;
                info.revertList = PokerVarietyReverts9;
            }
            else if (value == 10)
            {
                info.posList = PokerVarietyPos10;
                info.revertList = PokerVarietyReverts10;
            }

            return info;
        }
       
    }

    /// <summary>
    /// Caller-supplied sprites and scales for one card. scale sizes the whole card, and the other
    /// factors size each piece relative to its native sprite size.
    /// </summary>
    public class CapturePokerSpriteInfo
    {
        public float scale = 1.0f;
        public float valueScale = 1.0f;
        public float varietySmallScale = 0.6f;
        public float varietyBigScale = 1.0f;
        public float varietyManScale = 1.6f;
        public bool useCache = false;
        public Sprite background;
        public Sprite valueSprite;
        public Sprite varietySprite;
        public Sprite varietyManSprite;
        
        /// <summary>
        /// Folds the overall scale into each piece's factor, so at scale 0.5 varietyManScale goes
        /// from 1.6 to 0.8. Scale 1 returns early and changes nothing.
        /// </summary>
        public void SetupScaleParams()
        {
            if (scale == 1)
                return;
            valueScale *= scale;
            varietySmallScale *= scale;
            varietyBigScale *= scale;
            varietyManScale *= scale;

        }
    }
}
