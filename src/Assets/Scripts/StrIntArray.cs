/*
 * Keeps an ordered list of text-and-number pairs, with a null array standing for the empty list.
 * Each append swaps in an array from Utils.ResizeStaticArray sized one longer. Lookups by text
 * scan linearly from the front, and index reads check bounds before reading.
 */
using UnityEngine;

[System.Serializable]
public class StrInt {
	public string textValue=string.Empty;
	public int intValue = 0;
	
	public StrInt() {
	}
	
	public StrInt(string _textValue, int _intValue) {
		textValue = _textValue;
		intValue = _intValue;
	}
	
	public string getStringValue() {
		return textValue;
	}
	
	public int getIntValue() {
		return intValue;
	}
	
}

public class StrIntArray {
	public StrInt[] ma_Data = null;
		
	public StrIntArray() {
		
	}


	public void AddValue(string _text,int _int) {
		int size = getValueCount();		
		// The old count is the index of the new last slot, so with 3 entries the pair lands at
		// index 3.
		ma_Data = Utils.ResizeStaticArray(ma_Data,typeof(StrInt),size+1) as StrInt[];		
		ma_Data[size] = new StrInt(_text,_int);
	}

	public void Clear() {
		ma_Data = null;
	}
	
	public int SearchIntValue(string _text) {
		int count = getValueCount();
		StrInt search;
		for (int i = 0; i < count; i++) {
			search = ma_Data[i];
			// Duplicate texts return the earliest match.
			if (search.textValue == _text) {
				return search.intValue;
			}
		} return -1;
	}

	public int SearchRank(string _text) {
		int count = getValueCount();
		StrInt search;
		for (int i = 0; i < count; i++) {
			search = ma_Data[i];
			if (search.textValue == _text) {
				return i;
			}
		} return -1;
	}

	public int getValueCount() {
		int r = 0;
		if (ma_Data != null) {
			r = ma_Data.Length;
		} return r;
	}
	
	public string getStringValue(int rank) {
		string r = string.Empty;
		if (rank < getValueCount() && rank > -1) {
			r = ma_Data[rank].getStringValue();
		} else {
			Debug.LogError("StrIntArray Bound Checking Error");
		} return r;
	}

	public int getIntValue(int rank) {
		// Out-of-range ranks log an error and return -1, matching the not-found value of the
		// searches.
		int r = -1;
		if (rank < getValueCount() && rank > -1) {
			r = ma_Data[rank].getIntValue();
		} else {
			Debug.LogError("StrIntArray Bound Checking Error");
		} return r;
	}

}
