/*
 * Reports whether a camera was about to render this object. The render callback sets the flag, and
 * Update, which runs before rendering each frame, clears it again.
 */
using UnityEngine;

namespace TelvaBex
{
    namespace CalnoTor
    {
        public class RenderCheck : MonoBehaviour
        {
            bool renderCheck = false;
            public bool IsMainCameraRender
            {
                get
                {
                    return renderCheck;
                }
            }

            private void OnWillRenderObject()
            {
                renderCheck = true;
            }

            private void Update()
            {
                renderCheck = false;
            }
        }
    }
}
