using UnityEngine;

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
		
		updateData();
	}
	public void updateData()
	{
		mLength = 0;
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
	
	public float getY(float x)
	{
		
		
		
		
		float res=0;
		int i = 0;
		
		bool a_bool = false;
		
		
		float xx0 = startValue;
		float xr = x;
		
		
		for(i=0;i<valuePairCount && a_bool==false;i++)
		{
			int j = i*2;
			
			float xl = a_Data[j];
			float yr = a_Data[j+1];
			
			if(xl>0)
			{
				if(xr<= xl)
				{
					// we found it
					a_bool = true;
					
					float dx = (xr/xl);
					
					res = xx0 + dx*(yr-xx0);
				}
				else
				{
					xr -= xl;
				}
			}
			xx0 = yr;
		
		}
		
		if(!a_bool)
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
		
		bool a_bool = false;
		
		if(y!=startValue)
		{
			bool a_boolYHigherAtBeginning = y >startValue;
			
			int i = 0;
			float y0 = startValue;
			
			float x = 0;
			
			for(i=0;i<valuePairCount && a_bool==false;i++)
			{
				int j = i*2;
				
				float l = a_Data[j];
				float yr = a_Data[j+1];
				
				if(yr == y )
				{
					a_bool = true;
					
					res = x + l;
					
				}
				else if(l>0)
				{
					
					
					bool ra_boolYRHigher = y>yr;
					
					
					if(a_boolYHigherAtBeginning != ra_boolYRHigher)
					{
						// nice this segment intersects ...
						
						a_bool = true;
						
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
			if(!a_bool)
			{
				res = -1;
			}
		}
		else
		{
			a_bool = true;
		}
		
		return res;
	
	}
}
