using UnityEngine;

//text information extracted out of the project localisation xml file

////////////

[System.Serializable]
public class SpcWord{
	public string m_Text;
	
	public SpcWord(){
	}

	public override string ToString(){
		return m_Text;
	}
}

////////////

[System.Serializable]
public class SpcLine{
	public SpcWord[] ma_Word;	//line words
	public float m_RefWidth;	//the line size in pixels with the base font size
	public Vector2 m_PixelSize;	//the line size in pixels depending on the font size passed in the GUIStyle used for calculation
	public float m_WidthRatio = 1.0f;//ratio of the width of the current line versus the width of the longest line
	public int mFontSize = 100;

	public SpcLine(){
		
	}
	
	public override string ToString(){
		string result = string.Empty;
		int wordCount = 0;
		
		if(ma_Word != null){
			wordCount = ma_Word.Length;
		}
		
		// Words are joined with "." so the measured width matches OnGameGUI, which leaves a
		// dot-width gap between drawn words.
		for(int wordRank = 0 ; wordRank < wordCount ; wordRank ++){
			result += ma_Word[wordRank];
			
			if(wordRank < (wordCount - 1)){
				result += ".";
			}
		}
		
		return result;
	}
	
	public void ComputeRefWidth(GUIStyle style) {
		string text = ToString();
		//compute the base width of the line with the current font size of the style
		m_RefWidth = style.CalcSize(new GUIContent(text)).x;
		
		// Forced to 1 because ComputeLineRatio divides by this width.
		if(m_RefWidth == 0){
			m_RefWidth = 1;
			Debug.LogError("Line Ref Width is Zero in Spectacular: [" + ToString() + "]");
		}
	}
	
	/// <summary>
	/// With ref widths 400 and 200, the ratios are 1 and 2 and the cumulative ratio is 3. On a 900
	/// px height the fonts are 300 and 600. Both lines then span the same width, and the font sizes
	/// add up to the height.
	/// </summary>
	public void ComputeLinePixelSize(GUIStyle style, float availableScreenHeight, float pageCumulativeLineRatio){
		/* the final size of a line is computed with the following factors:
		 *  - width ratio: ratio = max_width / line_width so that the longest line fits the screen width, other lines are extended as much as they could
		 *  - screen height: we want to show an entire page at a time so the lines are resized to fit the screen height relatively to the whole page
		 * 					 by using the sum of the width ratios of lines: 
		 */
		mFontSize = (int)(availableScreenHeight / pageCumulativeLineRatio * m_WidthRatio + 0.5f);
		// This changes the shared style. OnGameGUI sets fontSize again for each line before
		// drawing.
		style.fontSize = mFontSize;
		m_PixelSize = style.CalcSize(new GUIContent(ToString()));
	}
	
	public int GetWordCount(){
		int wordCount = 0;
		
		if(ma_Word != null){
			wordCount = ma_Word.Length;
		}
		
		return wordCount;
	}
}

////////////

[System.Serializable]
public class SpcPage{
	public SpcLine[] ma_Line;			//lines of a page of spectacular text
	public int m_LongestLineRank;		//the rank of the longest line (especially to compute the width ratio of each line)
	public float m_CumulativeLineRatio;	//sum of the width ratios of lines
	public int m_LineCount;
	
	public float m_ScreenWidthCorrectionRatio = 1.0f; //used to correct the width of paragraph if a line is too wide for the screen
	public Vector2 m_PagePixelSize = new Vector2(); // the pixel size of the whole page, width corresponding to the longest line width
	
	public SpcPage(){
	}
	
	public int GetLineCount(){
		return m_LineCount;
	}
	
	public int GetLineWordCount(int line){
		int result = 0;
		
		if((ma_Line != null) && (line < m_LineCount)){
			result = ma_Line[line].GetWordCount();
		}
		
		return result;
	}

	/// <summary>
	/// Needs ComputeRefWidth on every line first. GetLineCount returns 0 until this runs. The
	/// longest line gets ratio 1 and every shorter line gets more.
	/// </summary>
	public void ComputeLineRatio(){
		m_LineCount = 0;
		m_LongestLineRank = 0;
		
		if(ma_Line != null){
			m_LineCount = ma_Line.Length;
		}
		
		float maxWidth = 0.0f;
		//rank and size of longest line
		for(int lineRank = 0 ; lineRank < m_LineCount ; lineRank ++){
			if(ma_Line[lineRank].m_RefWidth > maxWidth){
				maxWidth = ma_Line[lineRank].m_RefWidth;
				m_LongestLineRank = lineRank;
			}
		}
		
		//sum of diff width ratios
		m_CumulativeLineRatio = 0.0f;
		
		if(maxWidth > 0.0f){
			for(int lineRank = 0 ; lineRank < m_LineCount ; lineRank ++){
				SpcLine curLine = ma_Line[lineRank];
				curLine.m_WidthRatio = maxWidth / curLine.m_RefWidth;
				m_CumulativeLineRatio += curLine.m_WidthRatio;
			}
		}
	}
	
	/// <summary>
	/// For a page 2000 px wide on a 1000 px screen the ratio is 0.5. If the page is also too tall,
	/// the smaller of the two corrections wins. A ratio of 1 means the page fits.
	/// </summary>
	public void ScreenSizeCorrection(){
		m_ScreenWidthCorrectionRatio = 1.0f;

		float heightCorrection = 1.0f;
		float widthCorrection = 1.0f;

		if(m_PagePixelSize.x > Screen.width){
			widthCorrection = Screen.width / m_PagePixelSize.x;
			m_ScreenWidthCorrectionRatio = Screen.width / m_PagePixelSize.x;
		}
		
		if(m_PagePixelSize.y > Screen.height){
			heightCorrection = Screen.height / m_PagePixelSize.y;
			m_ScreenWidthCorrectionRatio = Mathf.Min(Mathf.Min(heightCorrection, widthCorrection), 1.0f);
		}
	}
	
	private void ComputePagePixelSize(){
		m_PagePixelSize.x = 0.0f;
		m_PagePixelSize.y = 0.0f;
		
		for(int lineRank = 0 ; lineRank < m_LineCount ; lineRank ++){
			float lineWidth = ma_Line[lineRank].m_PixelSize.x;
			float lineHeight = ma_Line[lineRank].m_PixelSize.y;
			
			if(lineWidth > m_PagePixelSize.x){
				m_PagePixelSize.x = lineWidth;
			}
			
			m_PagePixelSize.y += lineHeight;
		}
	}
	
	//compute the font size of every line of the page depending on its length compared to the longest one
	public void ComputeLinePixelSizes(GUIStyle style, float availableScreenHeight){
		for(int lineRank = 0 ; lineRank < m_LineCount ; lineRank ++){
			ma_Line[lineRank].ComputeLinePixelSize(style, availableScreenHeight, m_CumulativeLineRatio);
		}
		
		//the global width of the page is determined by the longest line
		//the global height is the sum of all the lines heights
		ComputePagePixelSize();

		ScreenSizeCorrection();
	}
}

////////////
[System.Serializable]
public class Spectacular{
	public SpcPage[] ma_Page;		//pages which compose the spectacular animation
	
	//play time parameters: the animation is an alternation of full page display and word by word line display
	public int m_CurPage;		//the page currently displayed
	public int m_PageCount;
	public int m_CurLine;		//line rank in the current page
	public int m_CurLineCount;
	public int m_CurWord;		//the last word displayed during a word by word animation
	public int m_CurWordCount;
	public bool m_Playing;
	
	public bool m_WordByWord;	//does the page animation is a word after word line animation, or a simple full page display
	public float m_PageTimer;	//timer of the displayed page
	public float m_WordTimer;	//timer of the current word
	
	public bool dbg;
	public bool dbg2;
	public bool dbg3;
	
/// <summary>
/// SpcSettings
/// </summary>
	public GUIStyle m_GUIStyle = new GUIStyle();
	
	public float m_PageTime = 1.0f;	//how long a page is displayed at least before the next one
	public float m_WordTime = 1.0f;	//how long a word of a line is displayed

	public float m_AnimSizeRatio = 1.0f; //resize the size of the anim when playing the animation if it is too big
	
	//ctor
	public Spectacular(){
	}
	
	//Animation parsing:
	//the Spectacular class can use animation values and settings directly accessible into members
	//or use the ParseAnim method to use text from XML localisation files written like an animation

	//the characters separators used in XML to write an animation
	static string mPageSeparator = "@";			//the spectacular text is separated in different pages (to show word by word line animation or full page one)
	static string mLineSeparator = "#";			//each page can contain several lines
	static string mWordSeparator = "|";			//each line is a list of words that will be animated word by word on the game screen
	
	public void ParseAnim(string localizedAnim){
		// Only the first character of each separator is used. Consecutive separators produce empty
		// words, and an empty string gives one page with one line of one empty word.
		string[] pageArray = localizedAnim.Split(mPageSeparator[0]);
		
		if(pageArray != null){
			int pageRank = 0;
			int pageCount = pageArray.Length;
			ma_Page = new SpcPage[pageCount];
			
			for(pageRank = 0 ; pageRank < pageCount ; pageRank++){
				SpcPage spcPage = new SpcPage();
				string[] lineArray = pageArray[pageRank].Split(mLineSeparator[0]);
				
				int lineCount = lineArray.Length;
				spcPage.ma_Line = new SpcLine[lineCount];
				
				for(int lineRank = 0 ; lineRank < lineCount ; lineRank ++){
					SpcLine spcLine = new SpcLine();
					string[] wordArray = lineArray[lineRank].Split(mWordSeparator[0]);
					int wordCount = wordArray.Length;
					spcLine.ma_Word = new SpcWord[wordCount];
					
					for(int wordRank = 0 ; wordRank < wordCount ; wordRank ++){
						string wordString = wordArray[wordRank];
						SpcWord spcWord = new SpcWord();
						
						spcWord.m_Text = wordString;
						spcLine.ma_Word[wordRank] = spcWord;
					}
					
					// Reference widths are measured at one fixed size. Only ratios between lines
					// are used, so the base size cancels out.
					m_GUIStyle.fontSize = 200;
					spcLine.ComputeRefWidth(m_GUIStyle);
					spcPage.ma_Line[lineRank] = spcLine;
				}
				
				//compute the line width ratios
				spcPage.ComputeLineRatio();
				
				ma_Page[pageRank] = spcPage;
			}
		}
	}
	
	public void PlayAnim(float pageTimer){
		PlayAnim(pageTimer, false, 0.0f, 1.0f);
	}
	
	public void PlayAnim(float pageTimer, bool wordByWord, float wordTimer){
		PlayAnim(pageTimer, wordByWord, wordTimer, 1.0f);
	}

	/// <summary>
	/// Needs ParseAnim (or ma_Page filled some other way) first. All playback counters restart from
	/// the first page.
	/// </summary>
	public void PlayAnim(float pageTimer, bool wordByWord, float wordTimer, float sizeRatio){
		//init times and parameters
		m_CurPage		= 0;
		m_CurLine		= 0;
		m_CurWord		= 0;
		
		m_PageTimer		= 0.0f;
		m_WordTimer		= 0.0f;

		m_PageTime		= pageTimer;
		m_WordTime		= wordTimer;
		m_WordByWord	= wordByWord;
		
		m_AnimSizeRatio = sizeRatio;
		if(m_AnimSizeRatio == 0.0f){
			Debug.LogWarning("Warning: Playing a spectacular anim with size ratio of 0.0f, it was forced to 1.0f");
			m_AnimSizeRatio = 1.0f;
		}
		
		m_PageCount		= ma_Page.Length;
		
		//init line count of first page
		m_CurLineCount	= 0;
		m_CurWordCount	= 0;
		
		if(m_PageCount > 0){
			m_CurLineCount = ma_Page[0].ma_Line.Length;
			
			//init word count of first line
			if(m_CurLineCount > 0){
				m_CurWordCount = ma_Page[0].ma_Line[0].ma_Word.Length;
			}
		}
		
		m_Playing 		= true;
	}
	
	public void UpdateAnim(){
		if(m_Playing){
			// Word phase: the next word appears every m_WordTime. For two lines of 3 words at 0.5
			// s this lasts 3 s, and then the page timer runs.
			if(m_WordByWord && m_WordTimer < m_WordTime){
				m_WordTimer += Time.deltaTime;
				
				if(m_WordTimer >= m_WordTime){

					//increment word
					m_CurWord ++;

					//if end of line
					if(m_CurWord >= m_CurWordCount){
						//increment line
						m_CurLine ++;
						
						//if not end of page
						if(m_CurLine < m_CurLineCount){

							m_CurWord = 0;
							m_CurWordCount = ma_Page[m_CurPage].GetLineWordCount(m_CurLine);

							if(m_CurWord < m_CurWordCount){
								m_WordTimer = 0.0f;
							}
						}
					}else{
						m_WordTimer = 0.0f;
					}
				}
			}else if(m_PageTimer < m_PageTime){
				m_PageTimer += Time.deltaTime;
				
				if(m_PageTimer >= m_PageTime){
					m_CurPage ++;
					// After the last page the page timer stays at or above m_PageTime, so the next
					// frame reaches the else branch and stops playback.
					if(m_CurPage < m_PageCount){
						m_CurLine = 0;
						m_CurLineCount = ma_Page[m_CurPage].GetLineCount();
						
						m_CurWord = 0;
						m_CurWordCount = ma_Page[m_CurPage].GetLineWordCount(0);
						
						m_PageTimer = 0.0f;
						m_WordTimer = 0.0f;
					}
				}
			}else{
				m_Playing = false;
			}
		}
	}
	
	public void OnGameGUI(){
		if(m_Playing){
			float screenHeight = Screen.height;
			m_GUIStyle.normal.textColor = Color.white;

			if(m_CurPage < m_PageCount){
				int curPage = m_CurPage;
				
				//determine each line size ratio
				ma_Page[curPage].ComputeLinePixelSizes(m_GUIStyle, (screenHeight * m_AnimSizeRatio));
				// A second pass with the height scaled by the correction ratio shrinks every font
				// so the widest line fits the screen width.
				if(ma_Page[curPage].m_ScreenWidthCorrectionRatio < 1.0f){
					ma_Page[curPage].ComputeLinePixelSizes(m_GUIStyle, (screenHeight * m_AnimSizeRatio * ma_Page[curPage].m_ScreenWidthCorrectionRatio));
				}
				
				float pageHeight = ma_Page[curPage].m_PagePixelSize.y;
				// Centers the page vertically; the gap is negative when the page is taller than
				// the screen.
				float gapHeight = (screenHeight - pageHeight) * 0.5f;
				int lineLastLimit = ma_Page[curPage].GetLineCount();
				if(curPage == m_CurPage && m_WordByWord){
					// In word-by-word mode, lines after the current one are hidden. The clamp
					// covers m_CurLine stepping past the last line.
					lineLastLimit = Mathf.Min(m_CurLine + 1, lineLastLimit);
				}

				//draw every line
				float curLineHeight = 0.0f;
				for(int curLine = 0 ; curLine < lineLastLimit ; curLine ++){
					
					//set font size for this line
					int fontsize = ma_Page[curPage].ma_Line[curLine].mFontSize;
					m_GUIStyle.fontSize = fontsize;

					//center the line horizontally
					float lineWidth = ma_Page[curPage].ma_Line[curLine].m_PixelSize.x;
					float gapWidth = (Screen.width - lineWidth) * 0.5f;

					//get the last word to display (depending on the word by word current animation)
					int curWordLastLimit = ma_Page[curPage].GetLineWordCount(curLine);
					if(curLine == m_CurLine && m_WordByWord){
						// Only the current line is drawn partially; earlier lines show all their
						// words.
						curWordLastLimit = Mathf.Min(m_CurWord + 1, curWordLastLimit);
					}
					
					//draw each line words
					for(int curWord = 0 ; curWord < curWordLastLimit ; curWord ++){
						string word = ma_Page[curPage].ma_Line[curLine].ma_Word[curWord].m_Text;
						//compute the displayed word width
						Vector2 wordSize = m_GUIStyle.CalcSize(new GUIContent(word));
						GUI.Label(new Rect(gapWidth, (curLineHeight + gapHeight), wordSize.x, wordSize.y), word, m_GUIStyle);
						
						gapWidth += wordSize.x;
						
						//gap between words is the width of a dot in the current font size
						gapWidth += m_GUIStyle.CalcSize(new GUIContent(".")).x;
					}
					
					//increment the position of the heightness to draw next line
					curLineHeight += ma_Page[curPage].ma_Line[curLine].m_PixelSize.y;
				}
			}
		}
	}

	/// <summary>
	/// The owner must call this every frame. Each debug flag parses and plays its sample text once
	/// and then clears itself.
	/// </summary>
	public void Update(){
		UpdateAnim();

		if(dbg){
			//smaller line in last position
			ParseAnim("LA|DERNIERE#FARANDOLE|DES#PORCS#CAPITALISTES");
			PlayAnim(1.0f, true, 0.5f);

			dbg = false;
		}

		if(dbg2){
			//bigger line in first position
			ParseAnim("LA#DERNIERE#FARANDOLE|DES#PORCS#CAPITALISTES");
			PlayAnim(1.0f, true, 0.5f);
			
			dbg2 = false;
		}

		if(dbg3){
			ParseAnim("UNTIL.@WE.@ARE.@DOGS.");
			PlayAnim(0.5f, false, 0.0f, 0.25f);
			
			dbg3 = false;
		}
	}
}
