using UnityEngine;

public class TextureScaler {
	public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear) {
		Rect texR = new Rect(0,0,width,height);
		_gpu_scale(src,width,height,mode);
		
		//Get rendered data back to a new texture
		Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
		// Resizing first makes the texture match the rect read from the render target.
		result.Resize(width, height);
		result.ReadPixels(texR, 0, 0, true);
		RenderTexture rtt = RenderTexture.active;
		RenderTexture.active = null;
		Object.Destroy(rtt);
		return result;
	}

	public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear) {
		Rect texR = new Rect(0,0,width,height);
		_gpu_scale(tex,width,height,mode);
		
		// Update new texture
		tex.Resize(width, height);
		tex.ReadPixels(texR, 0, 0, true);
		RenderTexture rtt = RenderTexture.active;
		RenderTexture.active = null;
		Object.Destroy(rtt);
		tex.Apply(true);	//Remove this if you only want to scale CPU-side
	}
	
	/// <summary>
	/// Leaves the new render texture as RenderTexture.active; callers read it back, reset the
	/// active target and destroy it.
	/// </summary>
	static void _gpu_scale(Texture2D src, int width, int height, FilterMode fmode) {
		//We need the source texture in VRAM because we render with it
		src.filterMode = fmode;
		src.Apply(true);		
		
		//Using RTT for best quality and performance
		RenderTexture rtt = new RenderTexture(width, height, 32);
		
		//Set the RTT in order to render to it
		Graphics.SetRenderTarget(rtt);
		
		//Setup 2D matrix in range 0..1, so nobody needs to care about sized
		GL.LoadPixelMatrix(0,1,1,0);
		
		//Then clear & draw the texture to fill the entire RTT.
		GL.Clear(true, true, new Color(0,0,0,0));
		Graphics.DrawTexture(new Rect(0,0,1,1), src);
	}
}
