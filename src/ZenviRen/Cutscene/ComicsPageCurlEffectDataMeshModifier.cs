/*
 * Reshapes a RawImage's UI mesh into a curling page with a shadow under it. Creating
 * ComicsPageCurlEffectAppliedImage on an image gives it the page-curl shader material, a child
 * PageShadow object and a SceneTransitionMesh whose ModifyMeshAction calls
 * ComicsPageCurlEffectDataMeshModifier. Each time that action runs, the modifier generates the
 * curled plane and the shadow from the given progress and the rect size, stores both in the shared
 * ComicsPageCurlEffectData and adds the plane's triangles to the VertexHelper. DestroySelf
 * detaches the action and removes the shadow.
 */
using System.Linq;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;

namespace ZenviRen.Cutscene
{
    public class ComicsPageCurlEffectDataMeshModifier
    {
        /// <summary>
        /// This is the same data instance the effect callbacks use: it is read for
        /// PageCurlProperties and written with the generated planes.
        /// </summary>
        ComicsPageCurlEffectData pageCurlEffectData;

        public ComicsPageCurlEffectDataMeshModifier(ComicsPageCurlEffectData pageCurlEffectData)
        {
            this.pageCurlEffectData = pageCurlEffectData;
        }

        public System.Action<VertexHelper, RectTransform, float> ModifyMeshAction()
        {
            // The returned delegate keeps this instance, and with it the shared data, alive for as
            // long as the mesh holds it.
            return (vh, rectTr, progress) => ModifyMesh(vh, rectTr, progress);
        }

        public void ModifyMesh(VertexHelper vertexHelper, RectTransform rectTransform, float progress)
        {
            // A progress that fails IsValid is treated as 0, so the generators always get a usable
            // number.
            if (progress.IsValid() == false)
            {
                progress = 0;
            }

            var rectSize = new RectTransformRectSize(rectTransform).RectSize;
            float rectSizeX = rectSize.x;
            float rectSizeY = rectSize.y;
            float localZ = rectTransform.localPosition.z;
            {
                ComicsPageCurlEffectGenerater pageCurlGenerator = new ComicsPageCurlEffectGenerater();
                {
                    ComicsPageShadowGenerator pageShadowGenerator = new ComicsPageShadowGenerator();
                    // The curl must be generated first. The shadow generator reads this frame's
                    // ImagePlane by ref and writes PageShadow.Plane, which the sync call then
                    // applies to the shadow.
                    pageCurlGenerator.Generate(out pageCurlEffectData.ImagePlane, rectSizeX, rectSizeY, localZ, progress, pageCurlEffectData.PageCurlProperties);
                    pageShadowGenerator.Generate(out pageCurlEffectData.PageShadow.Plane, ref pageCurlEffectData.ImagePlane, progress, 100.0f, 100.0f, rectSize);
                    pageCurlEffectData.PageShadow.SyncMeshAndPagePlane();
                    // Only the page's own triangles go into this VertexHelper; the shadow is drawn
                    // by its own object.
                    vertexHelper.AddUIVertexStream(pageCurlEffectData.ImagePlane.UIVertices, pageCurlEffectData.ImagePlane.Indices.ToList<int>());
                }
            }
        }
    }

    class RectTransformRectSize
    {
        public RectTransformRectSize(RectTransform rectTransform)
        {
            RectSize = GetRectSizeFrom(rectTransform);
        }

        public Vector2 RectSize { get; private set; }

        /// <summary>
        /// GetLocalCorners returns bottom-left, top-left, top-right and bottom-right, so width is
        /// corner 3 x minus corner 0 x and height is corner 1 y minus corner 0 y. For example, a
        /// centred 800x600 rect spans -400..400 on x, giving a width of 800.
        /// </summary>
        Vector2 GetRectSizeFrom(RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetLocalCorners(corners);
            float rect_leftX = corners[0].x;
            float rect_rightX = corners[3].x;
            float rect_topY = corners[1].y;
            float rect_bottomY = corners[0].y;
            float rect_width = rect_rightX - rect_leftX;
            float rect_height = rect_topY - rect_bottomY;
            Vector2 rect_size = new Vector2(rect_width, rect_height);

            return rect_size;
        }
    }

    /// <summary>
    /// Applies the curl effect to one RawImage for the length of a transition; each construction
    /// replaces the image's material, its shadow and its mesh action.
    /// </summary>
    public class ComicsPageCurlEffectAppliedImage
    {
        readonly string pageShadowInstanceName = "PageShadow";

        RawImage curledImage;
        ComicsPageCurlEffectData pageCurlEffectData;

        Vector4 ClipBorder;
        SceneTransitionMesh mesh;

        public ComicsPageCurlEffectAppliedImage(RawImage imageToCurl, ComicsPageCurlEffectData pageCurlEffectData)
        {
            curledImage = imageToCurl;
            this.pageCurlEffectData = pageCurlEffectData;

            // The border is read once at construction, and the same value goes to both the page
            // material and the shadow.
            ClipBorder = curledImage.rectTransform.GetEdgePositions();

            // The order matters: the shadow must exist before the mesh action is attached, because
            // ModifyMesh writes into PageShadow.Plane.
            InitializeCurledImagesMaterial();
            CreatePageShadowUnderCurledImage();
            AttachSceneTransitionMesh();
        }

        public float Progress
        {
            get { return mesh.Progress; }
            // The setter keeps the mesh and the shared data in step, while the getter reads only
            // the mesh.
            set
            {
                mesh.Progress = value;
                pageCurlEffectData.CurrentProgress = value;
            }
        }

        public void SetPageShadowShaderProperties(Vector4 clipBorder, Gradient shadowGradient)
        {
            pageCurlEffectData.PageShadow.SetShaderProperties(clipBorder, shadowGradient);
        }

        public void SetPageShaderProperties(Vector4 clipBorder, float backfaceContrast, float backfaceBrightness)
        {
            curledImage.material.SetVector("_ClipBorder", clipBorder);
            curledImage.material.SetFloat("_BackfaceContrast", backfaceContrast);
            curledImage.material.SetFloat("_BackfaceBrightness", backfaceBrightness);
        }

        public void DestroySelf()
        {
            // The action is detached first, so that no later rebuild reaches PageShadow after it
            // is set to null below.
            mesh.ModifyMeshAction = null;

            pageCurlEffectData.CurrentProgress = 0f;
            if (pageCurlEffectData.PageShadow.gameObject != null)
            {
                pageCurlEffectData.PageShadow.gameObject.DestroySelf();
            }
            pageCurlEffectData.PageShadow = null;
        }

        void InitializeCurledImagesMaterial()
        {
            // Each construction gives the image a newly created material.
            curledImage.material = GenerateMaterialWithPageCurlShader();
            SetPageShaderProperties(ClipBorder, pageCurlEffectData.PageCurlProperties.BackfaceContrast, pageCurlEffectData.PageCurlProperties.BackfaceBrightness);
        }

        void CreatePageShadowUnderCurledImage()
        {
            pageCurlEffectData.PageShadow = CreatePageShadowtAt(curledImage.transform);
        }

        void AttachSceneTransitionMesh()
        {
            mesh = curledImage.GetOrAddComponent<SceneTransitionMesh>();
            var meshModifier = new ComicsPageCurlEffectDataMeshModifier(pageCurlEffectData);
            mesh.ModifyMeshAction = meshModifier.ModifyMeshAction();
        }

        Material GenerateMaterialWithPageCurlShader()
        {
            var pageCurlShader = IxmeZa.BundleResources.Load<Shader>("Shaders/ComicsPageCurlEffect");
            var pageCurlMaterial = new Material(pageCurlShader);
            return pageCurlMaterial;
        }

        PageShadow CreatePageShadowtAt(Transform parent)
        {
            // Any earlier shadow is removed first, so repeated constructions on the same image
            // (touch begin, then BeginTransit) leave only one shadow child.
            DestoryExistingShadowGameObjectUnder(parent);

            PageShadow.PageShadowProperty pageShadowInfo = new PageShadow.PageShadowProperty()
            {
                VertexPerEdge = 5,
                ClipBorder = ClipBorder,
                ShadowGradient = pageCurlEffectData.PageCurlProperties.PageCurlShadowGradient
            };

            var pageShadow = new PageShadow(pageShadowInstanceName, pageShadowInfo);
            pageShadow.gameObject.transform.SetParent(parent);
            return pageShadow;
        }

        void DestoryExistingShadowGameObjectUnder(Transform root)
        {
            var oldPageShadowGameObject = root.FindChildByName(pageShadowInstanceName);
            if (oldPageShadowGameObject != null)
            {
                // can't not destroy immediately due to script reloading condition
                if (Application.isPlaying)
                {
                    Object.Destroy(oldPageShadowGameObject.gameObject);
                }
                else
                {
                    Object.DestroyImmediate(oldPageShadowGameObject.gameObject);
                }
            }
        }
    }
}
