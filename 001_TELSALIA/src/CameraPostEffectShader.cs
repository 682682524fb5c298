/*
 * Runs each rendered camera image through the assigned material.
 */
using UnityEngine;

public class CameraPostEffectShader : MonoBehaviour {

	public Material material;

	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		Graphics.Blit(source, destination, material);
	}
}
