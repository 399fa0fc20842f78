/// <summary>
/// Pairs a face with a selected flag for each of its two sides, indices 0 and 1, so
/// GetSideSelectedCount yields 0, 1 or 2.
/// </summary>
public class FaceSelection {
	public Face face;
	public Face outlineFace = null;
	public bool[] selectedSide = new bool[2]{ false, false };
	
	
	
	public bool GetSideSelected (int side)
	{
		return selectedSide [side];
	}
	
	public void SetSideSelected (int side, bool selected)
	{
		selectedSide [side] = selected;
	}
	
	public void SelectBothSides ()
	{
		selectedSide [0] = true;
		selectedSide [1] = true;
	}
	

	public int GetSideSelectedCount ()
	{
		int count = 0;
		
		for(int side=0;side<2;side++) {
			if(GetSideSelected(side)) {
				count++;
			}
		}
		
		return count;
	}

}
