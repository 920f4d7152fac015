/*
 * Builds composite textures. CompositeHorseTexture copies named textures from a horse renderer's
 * material onto a quad's shared material. It then renders the compositing camera into a square
 * temporary RenderTexture sized by the first texture's width and reads the result back into a new
 * Texture2D. The camera's target and aspect are restored afterwards. CompositeRiderTexture copies
 * each rider renderer's texture into that item's grid cell in one new square texture, using
 * CopyTexImage2D.
 */
using Ownion.Service;
using UnityEngine;
using Prisaro.Model;
using System.Collections.Generic;

using Prisaro.Type.Enum;
using Prisaro.Type;

namespace Prisaro.Service
{
	public class CompositingService : AbstractService
    {
        public CompositingService() {}

        public override void Start()
        {
            ChangeUpdateMode(ServiceUpdateMode.MONITORING);
        }

        public override void Update() {}

        public override void Stop() {}

		public Texture2D CompositeHorseTexture(Camera compositingCamera, Renderer compositingQuadRenderer, Renderer renderer, List<string> shaderTextureParams)
		{
			//pass textures to compositing plane
			for(int i = 0; i < shaderTextureParams.Count; i++)
			{
				// Setting sharedMaterial changes the material for every renderer that shares it,
				// while renderer.material reads that renderer's own material instance.
				compositingQuadRenderer.sharedMaterial.SetTexture(shaderTextureParams[i], renderer.material.GetTexture(shaderTextureParams[i]));
			}    
			
			//render
			var aspect = compositingCamera.aspect;
			// shaderTextureParams must hold at least one name, and the output size is taken from
			// the first texture's width alone.
			int resolution = renderer.material.GetTexture(shaderTextureParams[0]).width;
			var rt = new RenderTexture(resolution, resolution, 24);
			
			compositingCamera.targetTexture = rt;
			// This ratio is always 1, matching the square target; the previous aspect is saved
			// above and restored after reading.
			compositingCamera.aspect =  ((float)resolution)/((float)resolution);
			compositingCamera.Render();
			
			Texture2D outTex = new Texture2D(resolution, resolution, TextureFormat.ARGB32, false);
			// ReadPixels reads from RenderTexture.active, so rt has to be made active first and is
			// reset to null afterwards.
			RenderTexture.active = rt;
			outTex.ReadPixels(new Rect(0, 0, resolution, resolution),0,0);
			outTex.Apply();
			
			RenderTexture.active = null;

			GameObject.Destroy(rt);
			rt = null;
			
			compositingCamera.targetTexture = null;
			compositingCamera.aspect = aspect;
			return outTex;
		}

        public Texture2D CompositeRiderTexture(Dictionary<ItemSubCategoryType, Renderer> renderers)
        {
            Texture2D compositeRiderTexture = new Texture2D(CompositingModel.COMPOSITED_RIDER_TEXTURE_RESOLUTION, CompositingModel.COMPOSITED_RIDER_TEXTURE_RESOLUTION, TextureFormat.ARGB32, false);
            Texture2D itemTexture = null;
            Vector4 textureParameters = Vector4.zero;

	        foreach (var renderer in renderers)
	        {
		        // The x and y components give the cell's origin and z and w its width and height,
		        // all as fractions of a texture. The same origin is used for source and target, so
		        // item textures share the grid layout.
		        textureParameters = TextureGrid.GetItemSubCategoryGridInfos(renderer.Key);
		        itemTexture = (Texture2D)renderer.Value.material.GetTexture(ShaderModel.RIDER_SHADER_PARAM);
				CopyTexImage2D(itemTexture, compositeRiderTexture, textureParameters.x, textureParameters.y, textureParameters.x, textureParameters.y, textureParameters.z, textureParameters.w, true);
		    }
            
            return compositeRiderTexture;
        }
        
        private void CopyTexImage2D(Texture2D source, Texture2D target, float fromX, float fromY, float toX, float toY, float width, float height, bool forceRGBChannels)
        {
            // The fractions are scaled by each texture's own size. For example, a width of 0.25 on
            // a 512-pixel source copies 128 pixels, and a target of a different size moves the
            // position but not the block size.
            int w = (int)(width * source.width);
            int h = (int)(height * source.height);

            Color[] pixelsColors = source.GetPixels((int)(fromX * source.width), (int)(fromY * source.height), w, h);

            if (forceRGBChannels)
                for (int i = 0; i < pixelsColors.Length; i++)
                    pixelsColors[i].a = (pixelsColors[i].a + 1) / 2;
            
            target.SetPixels((int)(toX * target.width), (int)(toY * target.height), w, h, pixelsColors);
            // Apply is called after every copy, so the target is uploaded once for each renderer.
            target.Apply();
        }
    }
}
