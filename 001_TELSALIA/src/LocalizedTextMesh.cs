/*
 * Swaps a tk2d text mesh for a Unity TextMesh with the built-in Arial font when the current
 * language is one of five listed languages, and swaps back when it is not. OnEnable waits until
 * the end of the frame, then OnLocalize compares the need with wasDynamic so each switch runs only
 * on a change. The fallback removes the MeshFilter, saves the materials and adds a TextMesh plus a
 * TextWidthLimiter; while it is active, Update copies tk2d text changes into the TextMesh. The
 * reverse destroys those components and restores the filter, materials and text.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class LocalizedTextMesh : MonoBehaviour
{
	Material[] lastMaterial;
	
	Font _bFont;
	public Font BuiltinFont{get{
	if(!_bFont) _bFont = Resources.GetBuiltinResource<Font>("Arial.ttf");
	return _bFont;
	}}
	bool wasDynamic;
	string lastText;
	
	tk2dTextMesh tktm;
	
	void Update(){
		// lastText keeps the copy to frames where the tk2d text changed.
		if(tm!=null && lastText!=tktm.text){
			lastText = tktm.text;
			tm.text = tktm.text;
		}
	}
	
	void Awake(){
		tktm = GetComponent<tk2dTextMesh>();
	}
	
	void OnEnable(){
		StartCoroutine(OnLocalize0());
	}
	
	IEnumerator OnLocalize0(){
		yield return new WaitForEndOfFrame();
		OnLocalize();
	}
	
	void OnLocalize(){
		if( needsDynamic(I2.Loc.LocalizationManager.CurrentLanguage) && !wasDynamic)
        {
			wasDynamic = true;
			FallbackToDynamicFont();
        }
        else if(!needsDynamic(I2.Loc.LocalizationManager.CurrentLanguage) && wasDynamic)
		{
			wasDynamic = false;
			UnFallbackToDynamicFont();
		}
	}
	
	void UnFallbackToDynamicFont(){
		if(tm==null) return;
		
		StartCoroutine(UnFallbackToDynamicFontCoroutine());
	}
	
	IEnumerator UnFallbackToDynamicFontCoroutine(){
		string txt = tm.text;
		
		// The text is read before the TextMesh is destroyed so it can be put back on the tk2d
		// mesh.
		DestroyImmediate(tm);
		DestroyImmediate(GetComponent<TextWidthLimiter>());
		var filt = gameObject.AddComponent<MeshFilter>();
		var tk2dMesh = GetComponent<tk2dTextMesh>();
		tk2dMesh.meshFilter = filt;
		filt.sharedMesh = tk2dMesh.mesh;
		tk2dMesh.enabled = true;
		var rend = GetComponent<MeshRenderer>();
		// Restores the materials saved by the fallback, so it relies on that having run first.
		rend.materials = lastMaterial;
		tk2dMesh.text = txt;
		tm = null;
		yield return new WaitForEndOfFrame();
	}
	
	private bool needsDynamic(string currentLanguage)
    {
    	var foreignLans = new string[]{"Russian","Japanese","Korean","Chinese (Simplified)","Chinese (Traditional)"};
    	return System.Array.IndexOf(foreignLans, currentLanguage) > -1;
    }
	
	void FallbackToDynamicFont(){
		StartCoroutine(FallbackToDynamicFontCoroutine());
	}
	
	TextMesh tm;
	
	IEnumerator FallbackToDynamicFontCoroutine(){
		DestroyImmediate(GetComponent<MeshFilter>());
		var rend = GetComponent<MeshRenderer>();
		// Saved before being replaced by a single empty slot, for restoring later.
		lastMaterial = rend.materials;
		rend.materials = new Material[1];
		var otm = GetComponent<tk2dTextMesh>();
		var tm = gameObject.AddComponent<TextMesh>();
		this.tm = tm;
		float width = otm.wordWrapWidth;
		tm.fontSize = 30;
		tm.font = BuiltinFont;
		// Size is the tk2d x scale times 17, truncated: a scale of 0.5 gives 8.
		tm.characterSize = (int)(otm.scale.x * 17);
		tm.anchor = otm.anchor;
		// The anchor name picks the alignment: "MiddleCenter" gives center, "UpperLeft" left,
		// anything else right.
		var tmAl = tm.anchor.ToString().ToLower();
		if(tmAl.Contains("center")) tm.alignment = TextAlignment.Center;
		else if(tmAl.Contains("left")) tm.alignment = TextAlignment.Left;
		else tm.alignment = TextAlignment.Right;
		tm.lineSpacing = 0.85f;
		tm.fontStyle = FontStyle.Normal;
		tm.text = otm.text;
		gameObject.AddComponent<TextWidthLimiter>().myWidth = width;
		UpdateColor();
		
		yield return new WaitForEndOfFrame();
	}
	
	void UpdateColor(){
		var otm = GetComponent<tk2dTextMesh>();
		if(otm){
			var tm = gameObject.GetComponent<TextMesh>();
			var cc = gameObject.GetComponent<CustomColorIfForeign>();
			if(tm){
				if(cc!=null){
					// The TextMesh's current color is recorded before it is overridden.
					cc.initialColor = tm.color;
				}
				// A CustomColorIfForeign color wins; otherwise the tk2d color is used for fonts
				// named with "basic" or "sauceu"; otherwise the color stays.
				tm.color = cc!=null ? cc.color :
					otm.font.name.Contains("basic") || otm.font.name.Contains("sauceu") ? otm.color :
																							tm.color;
			}
		}
	}
}
