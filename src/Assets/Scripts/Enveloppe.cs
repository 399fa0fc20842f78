using UnityEngine;

/// <summary>
/// Piecewise-linear curve from startValue. a_Data interleaves pairs as [length, y], so pair i sits
/// at 2i and 2i+1.
/// </summary>
public class Enveloppe
{
	public float startValue;
	public float[] a_Data;
	public int valuePairCount;
	
	public float mLength=0;
	public float mMinY=0;
	public float mMaxY=0;
	
	public Enveloppe(float _startValue, int _valuePairCount)
	{
		startValue = _startValue;
		
		valuePairCount = _valuePairCount;
		
		a_Data = new float[valuePairCount*2];
	}
	
	public void setValuePair(int rank,float yValue,float xLength)
	{
		int j = rank*2;
		a_Data[j] = xLength;
		a_Data[j+1] = yValue;
		
		// Cached length and y range are rebuilt after every single pair change.
		updateData();
	}
	public void updateData()
	{
		mLength = 0;
		// The range always includes startValue, even if no pair returns to it.
		mMinY =startValue;
		mMaxY = startValue;
		
		for(int i=0;i<valuePairCount;i++)
		{
			
			mLength += a_Data[i*2];
			mMaxY = Mathf.Max(mMaxY,a_Data[i*2+1]);
			mMinY = Mathf.Min(mMinY,a_Data[i*2+1]);
		}
	}
	
	
	public float getLength()
	{
		return mLength;
	}
	public float getMaxY()
	{
		return mMaxY;
	}
	public float getMinY()
	{
		return mMinY;
	}
	
	/// <summary>
	/// With startValue 0 and one pair (length 2, y 4), getY(1) gives 0 + 0.5*4 = 2. Past the total
	/// length it returns the last y, so valuePairCount must be at least 1.
	/// </summary>
	public float getY(float x)
	{
		
		
		
		
		float res=0;
		int i = 0;
		
		bool found = false;
		
		
		float y0 = startValue;
		float xr = x;
		
		
		for(i=0;i<valuePairCount && found==false;i++)
		{
			int j = i*2;
			
			float xl = a_Data[j];
			float yr = a_Data[j+1];
			
			// A zero-length pair uses no x but still moves y0, giving a vertical jump.
			if(xl>0)
			{
				if(xr<= xl)
				{
					// we found it
					found = true;
					
					float dx = (xr/xl);
					
					res = y0 + dx*(yr-y0);
				}
				else
				{
					xr -= xl;
				}
			}
			y0 = yr;
		
		}
		
		if(!found)
		{
			// not found .=> value at the end
			float yr = a_Data[(valuePairCount-1)*2+1];
			res = yr;
		}
		
		
		return res;
	}
	
	
	public bool yIsInRange(float y)
	{
		
		// returns true if the y value is in the range;
		// means that the graph indeed contains a point with this value
		
		bool res = false;
		
		if(y>=mMinY&&y<=mMaxY)
		{
			res = true;
		}
		
		return res;
	}
	
	public float getFirstX(float y)
	{
		// is a bit tricky, because there are beaks so: 
		// perform the reverse lookup here : returns the first x where f(x) = y
		
		// but  cases are special:
		//		f(x) = y may not be a point juncture
		//  	                ___
		//		getFirstX(1.5)>/\ /     
		//		             \    /
		//						\/
		
		//		f(x) = y may  be more on a straight line
		//				 ___
		//		          /   \/
		//		        _/
		//			 | /
		//	
		//				getFirstX(1.5) 
		//		
		
		
		//		f(x) = y may  be more on a straight line, even in the beginning
		//		
		//		          /   \/
		//		        _/
		//			 | /
		//		<--getFirstX(1.5) 
		
		
		
		
		float res = 0;
		
		bool found = false;
		
		// Returns 0 when y equals startValue, and -1 when no segment reaches y.
		if(y!=startValue)
		{
			bool yHigherAtBeginning = y >startValue;
			
			int i = 0;
			float y0 = startValue;
			
			float x = 0;
			
			for(i=0;i<valuePairCount && found==false;i++)
			{
				int j = i*2;
				
				float l = a_Data[j];
				float yr = a_Data[j+1];
				
				if(yr == y )
				{
					found = true;
					
					res = x + l;
					
				}
				else if(l>0)
				{
					
					
					bool yHigherThanSegmentEnd = y>yr;
					
					
					// A segment crosses when y is on the other side of its end than it was of
					// startValue. With start 0 and pair (2, 4), getFirstX(1) = 0 + 0.25*2 = 0.5.
					if(yHigherAtBeginning != yHigherThanSegmentEnd)
					{
						// nice this segment intersects ...
						
						found = true;
						
						float l2 = (yr-y0);
						
						if(l2!=0)
						{
							float dl = (y-y0)/l2;
						
							res = x+dl*l;
						}
						else
						{
							res =x;
						}
						
					}
					else
					{
						x += l;
					}
				}
				
				y0 = yr;
			}
			if(!found)
			{
				res = -1;
			}
		}
		else
		{
			found = true;
		}
		
		return res;
	
	}
}
