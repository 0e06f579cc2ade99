/*
 * Renders one or more cameras into an offscreen texture and passes the result to a callback as a
 * Texture2D. MakeShot pushes a request onto a static stack and starts a coroutine on the
 * singleton, which pops requests until the stack is empty, so the newest request is served first.
 * For each request, every camera draws in array order into one shared RenderTexture, and the
 * pixels are read into a new clamped texture. The previously active render target is then restored
 * and the RenderTexture destroyed. The callback runs after the next fixed update. Disabling clears
 * pending requests, and enabling resumes any that remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RC
{
    public class CameraShot : MonoBehaviour
    {
        public CameraShot()
        {
        }

        private static CameraShot instance = null;
        /// <summary>
        /// Static, so queued requests outlive any single instance; a Stack makes processing
        /// last-in, first-out.
        /// </summary>
        private static Stack<CameraShot.Parameters> parameters = new Stack<CameraShot.Parameters>();
        public static CameraShot Instance
        {
            get
            {
                return RC2.RC2Utill.GetInstance<CameraShot>(ref instance);
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            if (parameters.Count > 0)
            {
                StartCoroutine(makeShotCoroutine());
            }
        }

        private void OnDisable()
        {
            parameters.Clear();
        }

        public static void MakeShot(CameraShot.Parameters param)
        {
            parameters.Push(param);

            // Each call starts another coroutine. If one is already running, both drain the same
            // stack, and each request goes to whichever coroutine pops it first.
            CameraShot.Instance.StartCoroutine(makeShotCoroutine());
        }

        /// <summary>
        /// readerDepth is passed to the RenderTexture as its depth-buffer bit count.
        /// </summary>
        public static void MakeShot(Camera[] cameras, int width, int height, RenderTextureFormat renderTextureFormat, int readerDepth, TextureFormat textureFormat, Action<Texture2D> onDone)
        {
            CameraShot.Parameters param = new CameraShot.Parameters() { cameras = cameras, width = width, height = height, renderTextureFormat = renderTextureFormat, readerDepth = readerDepth, textureFormat = textureFormat, onDone = onDone };
            CameraShot.MakeShot(param);
        }

        private static IEnumerator makeShotCoroutine()
        {
            while (parameters.Count > 0)
            {
                CameraShot.Parameters param = parameters.Pop();
                RenderTexture renderTexture = new RenderTexture(param.width, param.height, param.readerDepth, param.renderTextureFormat);
                RenderTexture active = RenderTexture.active;
                // ReadPixels copies from RenderTexture.active, so the new texture must be made
                // active before the read.
                RenderTexture.active = renderTexture;
                Camera[] cameras = param.cameras;
                foreach (Camera camera in cameras)
                {
                    camera.targetTexture = renderTexture;
                    camera.Render();
                    // Clearing targetTexture sends the camera's later renders back to the screen.
                    camera.targetTexture = null;
                }
                Texture2D texture = new Texture2D(param.width, param.height, param.textureFormat, false);
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.ReadPixels(new Rect(0f, 0f, (float)param.width, (float)param.height), 0, 0);
                texture.Apply();
                RenderTexture.active = null;
                RenderTexture.active = active;
                renderTexture.DiscardContents();
                UnityEngine.Object.Destroy(renderTexture);
                // The callback runs only after the render texture has been destroyed and the next
                // fixed update has passed.
                yield return new WaitForFixedUpdate();
                param.onDone(texture);
            }
            yield break;
        }

        public class Parameters
        {
            public Camera[] cameras;

            public int width;

            public int height;

            public RenderTextureFormat renderTextureFormat;

            public int readerDepth;

            public TextureFormat textureFormat;

            public Action<Texture2D> onDone;
        }
    }
}
