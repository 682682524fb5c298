/*
 * Fits a TextMesh's text to a width by measuring each character's rendered bounds and caching it,
 * then rewrapping lines on spaces. Awake seeds the cache with the space and 'a'. LateUpdate refits
 * whenever the text changes, and again through PuppetMaster.WaitToDo. To measure, the code
 * temporarily replaces the mesh's text, rotation and scale, and restores each one afterwards.
 */
using UnityEngine;
using System.Collections;

public class TextWidthLimiter : MonoBehaviour {

	/// <summary>
	/// Maps a char to its boxed float width, measured at world scale 1 and without rotation.
	/// Callers check ContainsKey before Add, so each char is measured once.
	/// </summary>
	private Hashtable dict;

	/// <summary>
	/// Target width for UpdateText; zero or less turns fitting off.
	/// </summary>
	public float myWidth;
	public float width { get { return GetTextWidth(textMesh.text); } }
	public TextMesh textMesh;

	Renderer renderer;
	

	
	public void UpdateText () {
		if(myWidth>0)
			FitToWidth(myWidth);
	}
	
    /// <summary>
    /// FitToWidth changes textMesh.text after this is stored, so a wrap that alters the text counts
    /// as a new change on the next LateUpdate.
    /// </summary>
    private string lastText;
	void Awake () {
		textMesh = GetComponent<TextMesh>();
		renderer = GetComponent<Renderer>();
		dict = new Hashtable ();
		// Must follow the two GetComponent calls, since measuring uses both.
		getSpace();
	}

    private void LateUpdate()
    {
        if (textMesh.text != lastText)
        {
            lastText = textMesh.text;
            UpdateText();
            PuppetMaster.WaitToDo(UpdateText, 1);
        }
    }

	/// <summary>
	/// Brings the world scale to 1, as FitToWidth does, so every cached width is in unscaled units;
	/// returns the local scale to restore.
	/// </summary>
	Vector3 unitScale () {
		Vector3 scaleBefore = renderer.transform.localScale;
		Vector3 toApply = scaleBefore;
		// Example: local scale 2 under a parent scaled 3 gives lossy 6, and 2/6 leaves a world
		// scale of 1.
		toApply.x /= renderer.transform.lossyScale.x;
		toApply.y /= renderer.transform.lossyScale.y;
		toApply.z /= renderer.transform.lossyScale.z;
		renderer.transform.localScale = toApply;
		return scaleBefore;
	}

	void getSpace () {
		string oldtext = textMesh.text;
		Vector3 scaleBefore = unitScale();
		Quaternion rot = renderer.transform.rotation;
		// With rotation at identity, the axis-aligned bounds width equals the text's own width.
		renderer.transform.rotation = Quaternion.identity;
		textMesh.text = "a";
		float asize = renderer.bounds.size.x;

		textMesh.text = "a" + " " + "a";
		// The space is measured as what "a a" adds over two 'a's. For example, 'a' at 0.5 and "a
		// a" at 1.3 give 0.3.
		float spaceSize = (renderer.bounds.size.x - (2 * asize));

		renderer.transform.rotation = rot;
		renderer.transform.localScale = scaleBefore;

		dict.Add(' ', spaceSize);
		dict.Add('a', asize);

		textMesh.text = oldtext;
	}

	/// <summary>
	/// Sums cached widths without kerning. Uncached chars are rendered alone and added to the
	/// cache.
	/// </summary>
	float GetTextWidth (string s) {
		char[] arr = (s).ToCharArray();
		float tot = 0;

        string oldtext = textMesh.text;
		Vector3 scaleBefore = unitScale();

		foreach (char c in arr) {
			
			if (dict.ContainsKey(c)) {
				tot += (float) dict[c];
			} else {
				
				Quaternion rot = renderer.transform.rotation;
				renderer.transform.rotation = Quaternion.identity;

				textMesh.text = string.Empty + c ;
				float isize = renderer.bounds.size.x;

				dict.Add(c, isize);
				tot += isize;

				renderer.transform.rotation = rot;
			}
		}

        textMesh.text = oldtext;
		renderer.transform.localScale = scaleBefore;
		return tot;
	}
	
		public void FitToWidth (float wantedWidth, int maxLines = -1) {

		if (textMesh == null) {
			return;
		}

        Vector3 scaleBefore = renderer.transform.localScale;
        Vector3 toApply = scaleBefore;
        toApply.x /= renderer.transform.lossyScale.x;
        toApply.y /= renderer.transform.lossyScale.y;
        toApply.z /= renderer.transform.lossyScale.z;

        renderer.transform.localScale = toApply;

        string oldtext = textMesh.text;


		// wrapLine saves and restores textMesh.text, so the partial result built here survives its
		// measuring.
		textMesh.text = string.Empty;
		string[] lines = oldtext.Split('\n');


	    int linesCount = 0;
		foreach (string line in lines) {
			// Each line may wrap at most the remaining maxLines - linesCount times; -1 means no
			// limit.
			textMesh.text += wrapLine(line, wantedWidth, maxLines == -1 ? -1 : maxLines - linesCount);
            linesCount++;

            // Once the line limit is reached, later lines are dropped and no trailing newline is
            // added.
            if (maxLines != -1 && linesCount >= maxLines) {
                renderer.transform.localScale = scaleBefore;
                return;
            }

			textMesh.text += '\n';
		}

		// Removes the '\n' added after the last line.
		textMesh.text = textMesh.text.Substring(0, textMesh.text.Length - 1);

        renderer.transform.localScale = scaleBefore;
		return;
	}
	
	/// <summary>
	/// Buffers each word with its leading space. When the word ends, it is appended if tot +
	/// temptot &lt; w, or else its spaces become '\n'. Example: a=b=c=d=1, space 0.5, w=3 gives "ab
	/// cd" → "ab\ncd", because " cd" brings 2 + 2.5 to 4.5.
	/// </summary>
	string wrapLine (string s, float w, int maxLines = -1) {  

		if (w == 0 || s.Length == 0) { return s;} // if there is no avalible width or if the line is empty

        


		char c;
		char[] arr = (s).ToCharArray();

		float tot = 0; //  length
		float temptot = 0; //  temp length of a word

		string tempstr = string.Empty;
		string newstr = string.Empty;

        string oldtext = textMesh.text;

		// With no spaces, every char ends a part, so wrapping happens per character.
		bool notHaveSpaces = s.IndexOf(' ') == -1;


        int linesWrapped = 0;
		for (int i = 0; i < arr.Length; i++) {
			c = arr[i];
			float isize = 0;

			if (dict.ContainsKey(c)) {
				isize = (float) dict[c];
			} else {	
				textMesh.text = string.Empty + c ;
				Quaternion rot = renderer.transform.rotation;
				renderer.transform.rotation = Quaternion.identity;

				isize = renderer.bounds.size.x;

				renderer.transform.rotation = rot;

				dict.Add(c, isize);
			}

			if (c == ' ' || notHaveSpaces || i == arr.Length -1) { // this means that a new part started
				if (c != '\n') { // reset the buffer
					// The final char is flushed here, so adding it to the buffer below changes
					// nothing that is output.
					if (i == arr.Length -1) { // add the last character (buffer) if its the last
						tempstr += c;
						temptot += isize;
					}

					if (tot + temptot < w) {
						tot += temptot ;
						newstr += tempstr;

					} else { // wrap
                        // When the wrap limit is reached, the rest of the line is dropped.
                        if (maxLines != -1 && linesWrapped >= maxLines) { break; }// if its not wrapper then we break;

						// The new line's width starts with the word that overflowed.
						tot = temptot;
						
						if(notHaveSpaces)
							newstr += '\n' +tempstr;
						else
							newstr += tempstr.Replace(" ", "\n");
						
						linesWrapped++;
					}
					tempstr = string.Empty;
					temptot = 0; // reset temp buffers
				}
			}

			tempstr += c;
			temptot += isize;
		
		}

        textMesh.text = oldtext;
		return newstr;
	}
}
