/*
 * Serializable saved state of one mission: progress, state, id, slot index, and parallel
 * custom-variable lists kept aligned by Mission2's indexer.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Mission2Data{
	public float progress;
	public Mission2State state;

	public string id;
	
	public List<string> customVarsKeys=null;
	public List<float> customVarsValues=null;
	public int _slotIndex=-100;
	
	public int slotIndex{
		get{return _slotIndex;}
		set{_slotIndex=value;}
	}

	internal void CopyFrom (Mission2Data originalData)
	{
		progress = originalData.progress;
		state=originalData.state;
		id=originalData.id;
		slotIndex=originalData.slotIndex;
	}
}
