using UnityEngine;
using System.Collections;

/// <summary>
/// Put on a camera: fades its view to black and back by drawing a full-screen overlay after the
/// camera renders.
/// </summary>
public class LSScreenFader : MonoBehaviour
{
	public float fadeTime = 1.0f;

	Color fadeColor = new Color(0, 0, 0, 0);
	Material fadeMaterial;

	void Awake()
	{
		fadeMaterial = new Material(Shader.Find("Transparent/Diffuse"));
	}

	// From the current alpha to opaque black.
	public void FadeOutScreen()
	{
		StopAllCoroutines();
		StartCoroutine(Fade(fadeColor.a, 1.0f));
	}

	// From opaque black to clear.
	public void FadeInScreen()
	{
		StopAllCoroutines();
		StartCoroutine(Fade(1.0f, 0.0f));
	}

	IEnumerator Fade(float from, float to)
	{
		float startTime = Time.time;
		while (Time.time - startTime < fadeTime)
		{
			fadeColor.a = from + (to - from) * (Time.time - startTime) / fadeTime;
			yield return null;
		}
		fadeColor.a = to;
	}

	void OnPostRender()
	{
		if (fadeColor.a <= 0)
			return;
		fadeMaterial.color = fadeColor;
		fadeMaterial.SetPass(0);
		GL.PushMatrix();
		GL.LoadOrtho();
		GL.Begin(GL.QUADS);
		GL.Vertex3(0, 0, -12);
		GL.Vertex3(0, 1, -12);
		GL.Vertex3(1, 1, -12);
		GL.Vertex3(1, 0, -12);
		GL.End();
		GL.PopMatrix();
	}
}
