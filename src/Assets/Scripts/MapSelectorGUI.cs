/*
 * Shows a draggable window listing every MapRenderer found in the scene when this component is
 * enabled, one button per row. A renderer whose map forbids edition gets no row, and one without a
 * map gets a row labelled with its object name that does nothing when clicked. Clicking a map's
 * button passes that renderer to the scene's "EditModeSelection" object and hides this selector.
 */
using UnityEngine;

public class MapSelectorGUI : ManifestGUI
{
	
	public MapRenderer[] mai_MapRenderer;
		
	public MapSelectorGUI():base()
	{
	}
	
	public override void OnStart()
	{
		windowRect = new Rect (100+100,100+100, 220, 170);
	}
	
	public void OnEnable()
	{
		mai_MapRenderer = FindObjectsOfType(typeof(MapRenderer)) as MapRenderer[];

	}
	
	
	
	public override void OnManifestGUI()
	{
		// Sized from the renderer count rather than the rows drawn: for example, 3 renderers give
		// (3+1)*25+100 = 200.
		windowRect.height = (mai_MapRenderer.Length + 1) * 25 + 100;
		
		windowRect = GUI.Window (4, windowRect, DoMyWindow, "Map Selector");
	}
	
	public void DoMyWindow (int windowID)
	{
		
		
		int row = 0;
		
		
		for(int i=0;i<mai_MapRenderer.Length;i++)
		{
			
			Map map = mai_MapRenderer[i].getMap();
			
			if(map!=null)
			{
				if(!map.getEditionForbidden())
				{
					if(GUI.Button(new Rect(10, (row+1) * 25, 200, 20), map.getName()))
					{
										
						selectMapRenderer(i);
					}
					row++;
				}
			}
			else
			{
				GameObject go = mai_MapRenderer[i].gameObject;
				
				if(GUI.Button(new Rect(10,(row+1) * 25, 200, 20), "No map:" + go.name))
				{
					
				}
				row++;
			}
		}
		
		GUI.DragWindow (new Rect (0, 0, 10000, 10000));
	}
	
	public void selectMapRenderer(int i)
	{
		GameObject selectionObject = GameObject.Find("EditModeSelection");
		
		if(selectionObject)		
		{
			EditModeSelection selection = selectionObject.GetComponent<EditModeSelection>();
			
			if(i>=0 && i<mai_MapRenderer.Length)
			{
			
				if(mai_MapRenderer[i])
				{
					selection.select(mai_MapRenderer[i]);
					
					gameObject.SetActive(false);
				}
			}
		}
		else
		{
			Debug.Log("EditModeSelection was not found.");
		}
	}
}
