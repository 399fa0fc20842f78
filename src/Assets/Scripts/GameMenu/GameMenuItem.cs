/*
 * Models menu entries and the pages that hold them for an immediate-mode Unity GUI menu. A page
 * creates each item through one of its Add methods, which runs a single Setup_ routine to set the
 * item's kind, label key and integer parameter; UpdateLocalizedText then pulls display strings
 * from the game's data tree. Given a rectangle during a GUI pass, OnGUICallback draws the item,
 * records where it drew, and reacts the same way to a mouse click or to the menu's cursor
 * validation. Commands that need confirmation only register the item through AskValidation, and
 * ValidateAction later runs them and clears the pending item. Pages count and rank only items
 * whose GetSelectableTargetCount is above zero, so cursor navigation passes over text, inactive
 * items and the language already in use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry of a menu page whose behaviour is chosen by m_Type and m_MenuItemCommand, with
/// m_CommandParameter carrying the page id, level, save slot, language, binding target or setting
/// id that the command acts on.
/// </summary>
public class GameMenuItem
{
    public GameMenuItem(GameMenu menu)
    {
        m_Menu = menu;
    }

    /// <summary>
    /// Replaces the whole area array with a single rectangle, so a second slot stored by the
    /// key-binding layout is dropped and GetDrawArea(1) returns an empty rect afterwards.
    /// </summary>
    public void SetDrawArea(Rect rect)
    {
        ma_DrawArea = new Rect[1];
        ma_DrawArea[0] = rect;
    }

    /// <summary>
    /// Returns the rectangle stored for slot i_Alt by the last draw, or a zero rect when nothing
    /// has been drawn yet or the slot is past the end of the array.
    /// </summary>
    public Rect GetDrawArea(int i_Alt)
    {
        if (ma_DrawArea != null && i_Alt < ma_DrawArea.Length)
        {
            return ma_DrawArea[i_Alt];
        }

        return new Rect(0, 0, 0, 0);
    }

    /// <summary>
    /// The label stays empty until UpdateLocalizedText fills it from labelKey; until then GetLabel
    /// shows the key itself.
    /// </summary>
    public void Setup_Button(string labelKey, MenuItemCommand command, int parameter)
    {
        m_Type = MenuItemType.Button;
        m_LabelKey = labelKey;
        m_Label = string.Empty;
        m_UseLabelLocalization = true;

        m_MenuItemCommand = command;
        m_CommandParameter = parameter;
    }

    public void Setup_GameSaveSlotButton(string slotLabelKey, MenuItemCommand command, int parameter)
    {
        m_Type = MenuItemType.GameSave;
        m_LabelKey = slotLabelKey;
        m_Label = string.Empty;
        // Only m_Label is localized; the full text shown on the button comes from
        // RefreshGameSaveText, which passes m_Label to the save.
        m_UseLabelLocalization = true; // list of "short text" is localized, list of "long texts" is GameSave's choice.

        m_MenuItemCommand = command;
        m_CommandParameter = parameter;
        // A save slot asks for three lines instead of the default one; SetExpectedLineCount can
        // change it later.
        m_ExpectedLineCount = 3;
    }

    /// <summary>
    /// Turning localization off stops UpdateLocalizedText from overwriting the text and stops
    /// GetLabel from falling back to the key. Every item set up this way shares the same
    /// placeholder key, so SetControlActive with that key affects all of them at once.
    /// </summary>
    void Setup_InternalUnlocalizedLabel(string unlocalizedText)
    {
        m_LabelKey = "TEXT.DUMMY";
        m_Label = unlocalizedText;
        m_UseLabelLocalization = false;
    }

    public void Setup_SetLanguageButton(string unlocalizedLanguageName, MenuItemCommand command, int parameter)
    {
        m_Type = MenuItemType.SetLanguageButton;
        Setup_InternalUnlocalizedLabel(unlocalizedLanguageName);

        m_MenuItemCommand = command;
        m_CommandParameter = parameter;
    }

    public void Setup_UnlocalizedButton(string text, MenuItemCommand command, int parameter)
    {
        m_Type = MenuItemType.Button;
        Setup_InternalUnlocalizedLabel(text);

        m_MenuItemCommand = command;
        m_CommandParameter = parameter;
    }

    /// <summary>
    /// targetKey is the id passed to InputManager.GetBinding and SetBinding; slot -1 means neither
    /// of the two binding slots is waiting for a key.
    /// </summary>
    public void Setup_KeyBinding(string labelKey, int targetKey)
    {
        m_Type = MenuItemType.KeyBinding;
        m_LabelKey = labelKey;
        m_Label = string.Empty;

        m_CommandParameter = targetKey;
        m_KeyBinding_SelectedSlot = -1;
    }

    /// <summary>
    /// axisName is the integer passed to InputManager.GetAxisBinding and SetAxisBinding; slot -1
    /// means no capture is running.
    /// </summary>
    public void Setup_AxisBinding(string labelKey, int axisName)
    {
        m_Type = MenuItemType.AxisBinding;
        m_LabelKey = labelKey;
        m_Label = string.Empty;

        m_CommandParameter = axisName;
        m_KeyBinding_SelectedSlot = -1;

    }

    /// <summary>
    /// The value is read and flipped through InputManager.GetSetting_Bool and SetSetting_Bool with
    /// this id.
    /// </summary>
    public void Setup_SettingsToggle(string labelKey, int boolSettingsId)
    {
        m_Type = MenuItemType.Toggle;
        m_LabelKey = labelKey;
        m_Label = string.Empty;

        m_CommandParameter = boolSettingsId;
    }

    /// <summary>
    /// min and max bound the GUI slider and the one-step cursor nudges. showMinMax adds the current
    /// value, truncated to an integer, to the label: a label "X" with value 7.9 is drawn as "X
    /// (7)".
    /// </summary>
    public void Setup_SettingsSlider(string labelKey, int floatSettingsId, bool showMinMax, float min, float max)
    {
        m_Type = MenuItemType.Slider;
        m_LabelKey = labelKey;
        m_Label = string.Empty;

        m_CommandParameter = floatSettingsId;
        m_Slider_Min = min;
        m_Slider_Max = max;
        m_Slider_ShowMinMax = showMinMax;
    }

    /// <summary>
    /// Text items give no selectable target and are drawn as a plain label; m_Label and the
    /// localization flag keep their current values.
    /// </summary>
    public void Setup_Text(string labelKey)
    {
        m_Type = MenuItemType.Text;
        m_LabelKey = labelKey;
    }

    public MenuItemType GetItemType()
    {
        return m_Type;
    }

    public MenuItemCommand GetCommand()
    {
        return m_MenuItemCommand;
    }

    public int GetParameter()
    {
        return m_CommandParameter;
    }

    public int GetExpectedLineCount()
    {
        return m_ExpectedLineCount;
    }

    public void SetExpectedLineCount(int lineCount)
    {
        m_ExpectedLineCount = lineCount;
    }

    /// <summary>
    /// The fallback applies only to localized items whose label is still empty, which is the case
    /// before UpdateLocalizedText runs or when the lookup gave an empty text.
    /// m_LocaWarningOutputted limits the warning to once per item instead of once per GUI pass.
    /// </summary>
    public string GetLabel()
    {
        if (m_UseLabelLocalization && m_Label == string.Empty)
        {
            if (!m_LocaWarningOutputted)
            {
                Debug.LogWarning("LOCA WARNING ! No language entry found for Key : " + m_LabelKey);
                m_LocaWarningOutputted = true;
            }
            return m_LabelKey;
        }
        return m_Label;
    }

    /// <summary>
    /// Empty until RefreshGameSaveText finds a save for this slot.
    /// </summary>
    public string GetGameSaveLabel()
    {
        return m_GameSaveLabel;
    }

    public string GetLabelKey()
    {
        return m_LabelKey;
    }

    public void SetCommand(MenuItemCommand command)
    {
        m_MenuItemCommand = command;
    }

    public void SetParameter(int parameter)
    {
        m_CommandParameter = parameter;
    }

    public void SetActive(bool active)
    {
        m_IsActive = active;
    }

    public bool IsActive()
    {
        return m_IsActive;
    }

    /// <summary>
    /// Only save-slot items carrying LoadGame or SaveGame build this text. If the slot has no save,
    /// the previous text is kept unchanged.
    /// </summary>
    public void RefreshGameSaveText()
    {
        if (m_Type == MenuItemType.GameSave)
        {
            if (m_MenuItemCommand == MenuItemCommand.LoadGame || m_MenuItemCommand == MenuItemCommand.SaveGame)
            {
                GameSave gameSave = Game.getInstance().GetGameSave(m_CommandParameter);
                if (gameSave != null)
                {
                    m_GameSaveLabel = gameSave.BuildSaveDisplayText(m_Label);
                }
            }
        }
    }

    /// <summary>
    /// Unlocalized items keep their text, and a missing data tree leaves the label as it is; the
    /// save text is refreshed in every case, after the label, since it is built from m_Label.
    /// </summary>
    public void UpdateLocalizedText()
    {
        if (m_UseLabelLocalization)
        {
            DataTree dataTree = Game.getDataTree();
            if (dataTree != null)
            {
                m_Label = dataTree.getText(m_LabelKey);
            }
        }
        RefreshGameSaveText();
    }

    /// <summary>
    /// Runs the deferred effect of an item that called AskValidation from OnGUICallback. Commands
    /// with no case here do nothing.
    /// </summary>
    public void ValidateAction()
    {
        switch (m_Type)
        {
            case MenuItemType.Button:
                switch (m_MenuItemCommand)
                {
                    case MenuItemCommand.LevelSelect:
                        Game.getInstance().LevelList_Load(m_CommandParameter, AfterLevelLoadingCallback.NewGame);
                        break;

                    case MenuItemCommand.QuitToMainMenu:
                        Game.getInstance().QuitLevelAndGame();
                        m_Menu.FilterMenus();
                        break;

                    case MenuItemCommand.NewGame:
                        Game.getInstance().StartNewGame();
                        break;

                    case MenuItemCommand.Quit:
                        Application.Quit();
                        break;

                }
                break;

            case MenuItemType.GameSave:
                switch (m_MenuItemCommand)
                {
                    case MenuItemCommand.SaveGame:
                        Game.getInstance().SaveGame(m_CommandParameter);
                        // Rebuilt right after writing so the slot button shows the new save.
                        RefreshGameSaveText();
                        break;

                    case MenuItemCommand.LoadGame:
                        // Loading goes ahead only if the slot still holds a save at the moment of
                        // confirmation.
                        GameSave gameSave = Game.getInstance().GetGameSave(m_CommandParameter);
                        if (gameSave != null)
                        {
                            Game.getInstance().LoadGame(m_CommandParameter);
                        }
                        break;
                }
                break;

            case MenuItemType.SetLanguageButton:
                {
                    switch(m_MenuItemCommand)
                    {
                        case MenuItemCommand.SetMenuAndGamePackLanguageAndGo:
                        {
                            // Both languages were already applied when the button was clicked in
                            // OnGUICallback; confirming only moves to the main page and stores the
                            // choice.
                            m_Menu.SetPage(MenuPageId.Main);
                            Game.getInstance().SaveLanguagePrefs();
                        }break;
                    }
                }break;
        }
        // Cleared for every item type and command, including those with no case above, so a
        // pending confirmation is handled once.
        m_Menu.SetItemToValidate(null);
    }

    /// <summary>
    /// Marks this item as the one waiting for confirmation; ValidateAction performs the command.
    /// </summary>
    public void AskValidation()
    {
        m_Menu.SetItemToValidate(this);
    }

    /// <summary>
    /// Number of cursor stops the item offers: 0 when inactive, for text, for language buttons
    /// whose command has no case below, and for the language already in use; 2 for key bindings
    /// (two binding slots); 1 otherwise. GameMenuPage treats any value above 0 as selectable.
    /// </summary>
    public int GetSelectableTargetCount()
    {
        int selectableTargetCount = 0;

        if (m_IsActive)
        {
            switch (m_Type)
            {
                case MenuItemType.Button:
                case MenuItemType.AxisBinding:
                case MenuItemType.Slider:
                case MenuItemType.GameSave:
                case MenuItemType.Toggle:
                    selectableTargetCount = 1;
                    break;

                case MenuItemType.KeyBinding:
                    selectableTargetCount = 2;
                    break;

                case MenuItemType.SetLanguageButton:
                    {
                        switch(m_MenuItemCommand)
                        {
                            case MenuItemCommand.SetMenuAndGamePackLanguageAndGo:
                                {
                                    selectableTargetCount = 1;
                                }break;
                            case MenuItemCommand.SetMenuLanguage:
                            case MenuItemCommand.SetMenuAndGamePackLanguage:
                                {
                                    // The language in use gives 0 so the cursor passes it,
                                    // matching OnGUICallback, which draws that entry as a label
                                    // rather than a button.
                                    if (Game.getInstance().IsSelectedMenuLanguage(m_CommandParameter))
                                    {
                                        selectableTargetCount = 0;
                                    }
                                    else
                                    {
                                        selectableTargetCount = 1;
                                    }
                                }break;
                            case MenuItemCommand.SetGamePackLanguage:
                                {
                                    if (Game.getInstance().IsSelectedGamePackLanguage(m_CommandParameter))
                                    {
                                        selectableTargetCount = 0;
                                    }
                                    else
                                    {
                                        selectableTargetCount = 1;
                                    }
                                }break;
                        }
                    }break;
            }
        }

        return selectableTargetCount;
    }

    /// <summary>
    /// Every interactive branch accepts either a GUI click or m_Menu.CursorValidation(this, slot),
    /// and calls CursorAckValidation before acting. Branches that draw a button store drawRect
    /// first, so GetDrawArea(0) reflects this pass.
    /// </summary>
    public void OnGUICallback(Rect drawRect)
    {
        switch (m_Type)
        {
            case MenuItemType.Button:
                {
                    SetDrawArea(drawRect);
                    if (GUI.Button(drawRect, GetLabel()) || m_Menu.CursorValidation(this, 0))
                    {
                        m_Menu.CursorAckValidation();
                        switch (m_MenuItemCommand)
                        {
                            // The parameter is cast to a page id.
                            case MenuItemCommand.MenuPage:
                                m_Menu.SetPage((MenuPageId)m_CommandParameter);
                                break;

                            // The menu is hidden before the game mode changes.
                            case MenuItemCommand.Play:
                                m_Menu.SetActive(false);
                                Game.getInstance().SetMode(typeof(GameMode_PigKilla));
                                break;

                            case MenuItemCommand.Editor:
                                m_Menu.SetActive(false);
                                Game.getInstance().SetMode(typeof(GameMode_Editor));
                                break;

                            case MenuItemCommand.SkipCutscene:
                                DialogPlayer dialogPlayer = Game.getInstance().getDialogPlayer();
                                if (dialogPlayer != null)
                                {
                                    // The menu hides only when a dialog player exists to skip the
                                    // cutscene.
                                    dialogPlayer.SkipCutscene();
                                    m_Menu.SetActive(false);
                                }
                                break;

                            // These four commands only ask for confirmation here; ValidateAction
                            // does the actual work.
                            case MenuItemCommand.LevelSelect:
                                AskValidation();
                                break;

                            case MenuItemCommand.QuitToMainMenu:
                                AskValidation();
                                break;

                            case MenuItemCommand.NewGame:
                                AskValidation();
                                break;

                            case MenuItemCommand.Quit:
                                AskValidation();
                                break;
                        }
                    }
                }
                break;
            case MenuItemType.SetLanguageButton:
                {
                    switch (m_MenuItemCommand)
                    {
                        // Applies the game pack and menu language at once, then asks for
                        // confirmation; the confirmed action goes to the main page and saves the
                        // preferences.
                        case MenuItemCommand.SetMenuAndGamePackLanguageAndGo:
                            {
                                SetDrawArea(drawRect);
                                if (GUI.Button(drawRect, GetLabel()) || m_Menu.CursorValidation(this, 0))
                                {
                                    m_Menu.CursorAckValidation();
                                    Game.getInstance().SetGamePackLanguage(m_CommandParameter);
                                    Game.getInstance().SetMenuLanguage(m_CommandParameter);
                                    AskValidation();
                                    Debug.Log("Set lang " + m_CommandParameter);
                                }
                            }break;
                        case MenuItemCommand.SetMenuAndGamePackLanguage:
                            {
                                // The language in use is drawn as a tab-indented label, so it
                                // cannot be picked again.
                                if (Game.getInstance().IsSelectedMenuLanguage(m_CommandParameter))
                                {
                                    GUI.Label(drawRect, "\t" + GetLabel());
                                }
                                else
                                {
                                    SetDrawArea(drawRect);
                                    if (GUI.Button(drawRect, GetLabel()) || m_Menu.CursorValidation(this, 0))
                                    {
                                        m_Menu.CursorAckValidation();
                                        // Takes effect and is saved immediately, with no
                                        // confirmation step; this command sets both languages.
                                        Game.getInstance().SetGamePackLanguage(m_CommandParameter);
                                        Game.getInstance().SetMenuLanguage(m_CommandParameter);
                                        Game.getInstance().SaveLanguagePrefs();
                                    }
                                }
                            }break;
                        case MenuItemCommand.SetMenuLanguage:
                            {
                                if (Game.getInstance().IsSelectedMenuLanguage(m_CommandParameter))
                                {
                                    GUI.Label(drawRect, "\t" + GetLabel());
                                }
                                else
                                {
                                    SetDrawArea(drawRect);
                                    if (GUI.Button(drawRect, GetLabel()) || m_Menu.CursorValidation(this, 0))
                                    {
                                        m_Menu.CursorAckValidation();
                                        Game.getInstance().SetMenuLanguage(m_CommandParameter);
                                        Game.getInstance().SaveLanguagePrefs();
                                    }
                                }
                            }break;
                        // The selected check here uses the game pack language, not the menu
                        // language.
                        case MenuItemCommand.SetGamePackLanguage:
                            {
                                if (Game.getInstance().IsSelectedGamePackLanguage(m_CommandParameter))
                                {
                                    GUI.Label(drawRect, "\t" + GetLabel());
                                }
                                else
                                {
                                    SetDrawArea(drawRect);
                                    if (GUI.Button(drawRect, GetLabel()) || m_Menu.CursorValidation(this, 0))
                                    {

                                        m_Menu.CursorAckValidation();
                                        Game.getInstance().SetGamePackLanguage(m_CommandParameter);                                   
                                        Game.getInstance().SaveLanguagePrefs();
                                    }
                                }
                            }break;
                    }
                }break;
            case MenuItemType.GameSave:
                {
                    switch (m_MenuItemCommand)
                    {
 
                        // Saving is offered on every slot, empty or not, while loading needs an
                        // existing save.
                        case MenuItemCommand.SaveGame:
                            SetDrawArea(drawRect);
                            if (GUI.Button(drawRect, GetGameSaveLabel()) || m_Menu.CursorValidation(this, 0))
                            {
                                m_Menu.CursorAckValidation();
                                AskValidation();
                            }
                            break;
                        case MenuItemCommand.LoadGame:
                            GameSave gameSave = Game.getInstance().GetGameSave(m_CommandParameter);
                            if (gameSave != null)
                            {
                                SetDrawArea(drawRect);
                                if (GUI.Button(drawRect, GetGameSaveLabel()) || m_Menu.CursorValidation(this, 0))
                                {
                                    m_Menu.CursorAckValidation();
                                    AskValidation();
                                }
                            }
                            else
                            {
                                // An empty slot is shown as plain text and cannot be activated.
                                GUI.Label(drawRect, GetGameSaveLabel());
                            }
                            break;

                    }
                }
                break;

            case MenuItemType.Text:
                {
                    GUI.Label(drawRect, GetLabel());
                }
                break;
            case MenuItemType.KeyBinding:
                {
                    OnGUICallback_KeyBinding(drawRect);
                }
                break;
            case MenuItemType.AxisBinding:
                {
                    OnGUICallback_AxisBinding(drawRect);
                }
                break;
            case MenuItemType.Toggle:
                {
                    OnGUICallback_Toggle(drawRect);
                }
                break;

            case MenuItemType.Slider:
                {
                    OnGUICallback_Slider(drawRect);
                }
                break;

        }
    }

    /// <summary>
    /// Splits the row into a label and a button of equal width, each (width - spacing) / 2. With
    /// width 400 and spacing 20 the label covers x to x+190, the button x+190 to x+380, and 20
    /// remain at the right end.
    /// </summary>
    public void OnGUICallback_Toggle(Rect drawRect)
    {
        float spacingHeight = m_Menu.GetSpacingHeight();
        float localSpacingHeight = (drawRect.width - spacingHeight) / 2.0f;

        Rect labelRect = new Rect(drawRect.x, drawRect.y, localSpacingHeight, drawRect.height);
        GUI.Label(labelRect, m_Label);

        labelRect.x += localSpacingHeight;

        bool value = InputManager.GetSetting_Bool(m_CommandParameter);
        bool ack = false;
        if (value)
        {
            ack = GUI.Button(labelRect, m_Menu.GetLocalizedYes());
        }
        else
        {
            ack = GUI.Button(labelRect, m_Menu.GetLocalizedNo());
        }

        // Only the button half is stored as the draw area.
        SetDrawArea(labelRect);
        if (ack || m_Menu.CursorValidation(this, 0))
        {
            m_Menu.CursorAckValidation();
            // Each activation flips the stored value; the button text shows localized yes or no
            // for the value read before the flip.
            InputManager.SetSetting_Bool(m_CommandParameter, !value);
        }
    }

    /// <summary>
    /// Uses the same split as the toggle. The slider bar is 12 high and centered vertically: with a
    /// row height of 30 it starts 9 below the row top.
    /// </summary>
    public void OnGUICallback_Slider(Rect drawRect)
    {
        float spacingHeight = m_Menu.GetSpacingHeight();
        float localSpacingHeight = (drawRect.width - spacingHeight) / 2.0f;

        Rect labelRect = new Rect(drawRect.x, drawRect.y, localSpacingHeight, drawRect.height);

        float value = InputManager.GetSetting_Float(m_CommandParameter);

        if (m_Slider_ShowMinMax)
        {
            GUI.Label(labelRect, m_Label + " (" + (int)value + ")");
        }
        else
        {
            GUI.Label(labelRect, m_Label);
        }

        labelRect.x += localSpacingHeight;
        labelRect.height = 12;
        labelRect.y += (drawRect.height - labelRect.height) / 2.0f;
        float newValue = GUI.HorizontalSlider(labelRect, value, m_Slider_Min, m_Slider_Max);

        // A non-zero secondary cursor moves the value by one whole unit in the direction of its
        // sign and is then reset, so each input moves it once. With range 0 to 10 and value 9.5, a
        // positive nudge gives 10.5, which is clamped to 10.
        float secondaryCursor = m_Menu.GetSecondaryCursor();
        if (secondaryCursor != 0)
        {
            if (secondaryCursor < 0)
            {
                newValue--;
                if (newValue < m_Slider_Min)
                {
                    newValue = m_Slider_Min;
                }
            }
            else
            {
                newValue++;
                if (newValue > m_Slider_Max)
                {
                    newValue = m_Slider_Max;
                }
            }
            m_Menu.ResetSecondaryCursor();
        }

        SetDrawArea(labelRect);

        // Written back only when changed, so an untouched slider does not call SetSetting_Float
        // every pass.
        if (newValue != value)
        {
            InputManager.SetSetting_Float(m_CommandParameter, newValue);
        }
    }

    /// <summary>
    /// While this item is the menu's selected item, the latest joystick axis outside its dead zone
    /// becomes the binding and selection ends; -1 means no axis moved yet. The label takes (width -
    /// spacing) / 2 and the button starts at x + (width + spacing) / 2: width 400 and spacing 20
    /// give a 190-wide label and a 190-wide button at x+210.
    /// </summary>
    public void OnGUICallback_AxisBinding(Rect drawRect)
    {
        float localSpacingHeight = m_Menu.GetSpacingHeight();
        Rect labelRect = new Rect(drawRect.x, drawRect.y, (drawRect.width - localSpacingHeight) / 2, drawRect.height);

        // wait for button input
        if (m_Menu.IsSelectedItem(this))
        {
            int latestAxisButton = InputManager.GetLatestAnyJoystickNonDeadAxis();

            if (latestAxisButton != -1)
            {
                InputManager.SetAxisBinding(m_CommandParameter, latestAxisButton);
                m_Menu.UnselectItem();
                m_KeyBinding_SelectedSlot = -1;
            }
        }

        string strBinding = string.Empty;

        int LatestKey = InputManager.GetAxisBinding(m_CommandParameter);

        // -1 means unbound, and the button is drawn blank.
        if (LatestKey != -1)
        {
            strBinding = InputManager.GetAxisName(LatestKey);
        }

        GUI.Label(labelRect, m_Label);

        labelRect.x += (drawRect.width + localSpacingHeight) / 2.0f;

        // Rebuilt with one slot on each pass because OnGUICallback_KeyBinding_Button writes into
        // the slot index directly.
        ma_DrawArea = new Rect[1];
        OnGUICallback_KeyBinding_Button(labelRect, strBinding, 0, false);
    }

    /// <summary>
    /// Draws one binding slot and stores its rectangle, so ma_DrawArea must already have room for
    /// slot. The slot waiting for input shows "???" as a label. Otherwise a click or cursor
    /// validation starts a capture only when no item is selected in the menu and mouse input is not
    /// being discarded, so a second capture cannot start while one is running.
    /// </summary>
    public void OnGUICallback_KeyBinding_Button(Rect buttonDrawRect, string strBinding, int slot, bool discardMouseInputForGUI)
    {
        ma_DrawArea[slot] = buttonDrawRect;
        if (m_KeyBinding_SelectedSlot == slot)
        {
            // if already selected : change nothing
            GUI.Label(buttonDrawRect, "???");
        }
        else
        {
            if (GUI.Button(buttonDrawRect, strBinding) || m_Menu.CursorValidation(this, slot))
            {
                m_Menu.CursorAckValidation();
                Debug.Log("Binding start to get at seed " + m_Menu.m_GUIUpdateSeed);
                if (m_Menu.GetSelectedItem() == null && !discardMouseInputForGUI)
                {
                    m_KeyBinding_SelectedSlot = slot;
                    m_Menu.SelectItem(this);
                }
            }
        }
    }

    /// <summary>
    /// While this item is selected and the action button is not being ignored, reads a key from the
    /// current GUI event: key-down gives its key code, mouse-down maps the button to a key code and
    /// marks the next mouse-up as ignored, and any other event polls joystick buttons.
    /// </summary>
    public void OnGUICallback_KeyBinding(Rect drawRect)
    {
        float spacingHeight = drawRect.width;
        float localSpacingHeight = m_Menu.GetSpacingHeight();

        KeyCode latestKey = KeyCode.None;
        Event aEvent = Event.current;
        EventType eventType = aEvent.type;

        // wait for button input
        if (m_Menu.IsSelectedItem(this) && !m_Menu.IgnoreActionButton())
        {
            switch (eventType)
            {
                case EventType.keyDown:
                    latestKey = aEvent.keyCode;
                    break;
                case EventType.MouseDown:
                    latestKey = InputManager.MouseButtonGetKeycode(aEvent.button);
                    m_Menu.SetIgnoreNextMouseUp(true);
                    break;
                default:
                    latestKey = InputManager.GetJoystickLatestState_AnyKeyDown();
                    break;
            }

            // Escape, or any key bound to EscapeMenu, clears the selected slot to None instead of
            // binding that key.
            if (latestKey == KeyCode.Escape || InputManager.KeyIsBoundTo(latestKey, InputCommand.EscapeMenu))
            {
                InputManager.SetBinding(m_CommandParameter, m_KeyBinding_SelectedSlot, KeyCode.None);
            }
            else
            {
                InputManager.SetBinding(m_CommandParameter, m_KeyBinding_SelectedSlot, latestKey);
            }

            // Once a key arrives, selection ends and the menu is told to ignore Escape and the
            // action button for this pass, so the same press is not also handled by the menu.
            if (latestKey != KeyCode.None)
            {
                m_Menu.UnselectItem();
                m_KeyBinding_SelectedSlot = -1;
                m_Menu.SetIgnoreEscapeThisFrame();
                m_Menu.SetIgnoreActionButtonThisFrame();
            }
        }

        bool discardMouseInputForGUI = m_Menu.IgnoreMouseUp();
        // An event already consumed by another control also makes both slot buttons discard mouse
        // input.
        if (eventType == EventType.Used)
        {
            discardMouseInputForGUI = true;
        }
        ma_DrawArea = new Rect[2];
        Rect labelRect = new Rect(drawRect.x, drawRect.y, (spacingHeight - localSpacingHeight) / 2, drawRect.height);

        GUI.Label(labelRect, m_Label);

        // The label takes (width - spacing) / 2 and the two slot buttons share the right part.
        // With width 400 and spacing 20 the label is 190 wide, the first button starts at x+210
        // with width (200 - 30) / 2 = 85, and the second starts at x+315, ending at x+400.
        labelRect.x = drawRect.x + (spacingHeight + localSpacingHeight) / 2.0f;
        labelRect.width = (spacingHeight / 2.0f - 1.5f * localSpacingHeight) / 2;

        KeyCode binding = InputManager.GetBinding(m_CommandParameter, 0);

        string strBinding = string.Empty;
        if (binding != KeyCode.None)
        {
            strBinding = binding.ToString();
        }
        OnGUICallback_KeyBinding_Button(labelRect, strBinding, 0, discardMouseInputForGUI);

        strBinding = string.Empty;

        binding = InputManager.GetBinding(m_CommandParameter, 1);
        if (binding != KeyCode.None)
        {
            strBinding = binding.ToString();
        }
        labelRect.x = labelRect.x + labelRect.width + localSpacingHeight;
        OnGUICallback_KeyBinding_Button(labelRect, strBinding, 1, discardMouseInputForGUI);

    }

    /// <summary>
    /// Owning menu, used for cursor validation, item selection, pending confirmation and layout
    /// spacing.
    /// </summary>
    GameMenu m_Menu;

    MenuItemType m_Type;
    MenuItemCommand m_MenuItemCommand;

    /// <summary>
    /// Set after the first missing-text warning so GetLabel logs it only once per item.
    /// </summary>
    bool m_LocaWarningOutputted;
    string m_LabelKey = string.Empty;
    string m_Label = string.Empty;
    string m_GameSaveLabel = string.Empty;
    bool m_UseLabelLocalization = true;



    int m_CommandParameter = -1;
    /// <summary>
    /// -1 when no capture runs, otherwise the binding slot (0 or 1) waiting for input.
    /// </summary>
    int m_KeyBinding_SelectedSlot = -1;
    float m_Slider_Min, m_Slider_Max;
    bool m_Slider_ShowMinMax = true;

    bool m_IsActive = true;
    /// <summary>
    /// One rectangle per selectable slot from the last draw; null until the item is first drawn.
    /// </summary>
    Rect[] ma_DrawArea;

    /// <summary>
    /// Number of text lines the item expects; 1 unless set otherwise, 3 for save slots.
    /// </summary>
    int m_ExpectedLineCount = 1;



}

/// <summary>
/// Ordered list of items plus layout margins and a back page; items are created through the Add
/// methods so each receives this page's menu.
/// </summary>
public class GameMenuPage
{
    public GameMenuPage(GameMenu menu)
    {
        m_Menu = menu;
    }

    public GameMenuPage()
    {
    }

    public void SetBackPage(MenuPageId backPage)
    {
        m_BackPage = backPage;
    }

    public MenuPageId GetBackPage()
    {
        return m_BackPage;
    }

    /// <summary>
    /// Counts items, not targets: a key binding with two slots counts once.
    /// </summary>
    public int GetSelectableItemCount()
    {
        int count = 0;
        for (int i = 0; i < ma_Item.Count; i++)
        {
            if (ma_Item[i].GetSelectableTargetCount() > 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// rank counts only selectable items in list order. For items [text, button, text, toggle],
    /// rank 0 gives the button and rank 1 the toggle; a rank at or past the selectable count gives
    /// null.
    /// </summary>
    public GameMenuItem GetSelectableItem(int rank)
    {
        GameMenuItem returnedItem = null;
        int RealRank = 0;
        for (int i = 0; i < ma_Item.Count && returnedItem == null; i++)
        {
            if (ma_Item[i].GetSelectableTargetCount() > 0)
            {
                if (RealRank == rank)
                {
                    returnedItem = ma_Item[i];
                }
                RealRank++;
            }
        }
        return returnedItem;
    }

    public void SetSavePlayerPrefsOnExit(bool save)
    {
        m_SavePlayerPrefsOnExit = save;
    }

    public bool GetSavePlayerPrefsOnExit()
    {
        return m_SavePlayerPrefsOnExit;
    }

    public void SetAllControlsActive()
    {
        for (int i = 0; i < ma_Item.Count; i++)
        {
            ma_Item[i].SetActive(true);
        }
    }


    /// <summary>
    /// Affects every item whose key matches, not only the first.
    /// </summary>
    public void SetControlActive(string labelKey, bool active)
    {
        for (int i = 0; i < ma_Item.Count; i++)
        {
            if (ma_Item[i].GetLabelKey() == labelKey)
            {
                ma_Item[i].SetActive(active);
            }
        }
    }

    /// <summary>
    /// Counts every active item, including text ones that are never selectable.
    /// </summary>
    public int GetActiveControlCount()
    {
        int activeItemCount = 0;
        for (int i = 0; i < ma_Item.Count; i++)
        {
            if (ma_Item[i].IsActive())
            {
                activeItemCount++;
            }
        }
        return activeItemCount;
    }
    public void SetRatios(float sideRatio, float topRatio, float bottomRatio)
    {
        m_SideMarginRatio = sideRatio;
        m_TopMarginRatio = topRatio;
        m_BottomMarginRatio = bottomRatio;
    }

    public int GetMenuItemCount()
    {
        return ma_Item.Count;
    }

    /// <summary>
    /// rank must lie in 0 to GetMenuItemCount() - 1; List throws otherwise.
    /// </summary>
    public GameMenuItem GetMenuItem(int rank)
    {
        return ma_Item[rank];
    }

    public float GetSideMarginRatio()
    {
        return m_SideMarginRatio;
    }
    public float GetTopMarginRatio()
    {
        return m_TopMarginRatio;
    }
    public float GetBottomMarginRatio()
    {
        return m_BottomMarginRatio;
    }

    GameMenuItem AddNewItem()
    {
        GameMenuItem newMenuItem = new GameMenuItem(m_Menu);
        ma_Item.Add(newMenuItem);
        return newMenuItem;
    }

    public GameMenuItem AddButton(string labelKey, MenuItemCommand command, int parameter)
    {
        GameMenuItem newMenuItem = AddNewItem();
        newMenuItem.Setup_Button(labelKey, command, parameter);
        return newMenuItem;
    }

    public GameMenuItem AddGameSaveButton(string labelKey, MenuItemCommand command, int parameter)
    {
        GameMenuItem newMenuItem = AddNewItem();
        newMenuItem.Setup_GameSaveSlotButton(labelKey, command, parameter);
        return newMenuItem;
    }

    public GameMenuItem AddUnlocalizedButton(string text, MenuItemCommand command, int parameter)
    {
        GameMenuItem newMenuItem = AddNewItem();
        newMenuItem.Setup_UnlocalizedButton(text, command, parameter);
        return newMenuItem;
    }

    public GameMenuItem AddSetLanguageButton(string nativeLanguageName, MenuItemCommand command, int parameter)
    {
        GameMenuItem aMenuItem = AddNewItem();
        aMenuItem.Setup_SetLanguageButton(nativeLanguageName, command, parameter);
        return aMenuItem;
    }
    
    public GameMenuItem AddText(string labelKey)
    {
        GameMenuItem newMenuItem = AddNewItem();

        newMenuItem.Setup_Text(labelKey);

        return newMenuItem;
    }

    public GameMenuItem AddKeyBinding(string labelKey, int binding)
    {
        GameMenuItem newMenuItem = AddNewItem();

        newMenuItem.Setup_KeyBinding(labelKey, binding);

        return newMenuItem;
    }

    public GameMenuItem AddAxisBinding(string labelKey, int axisBinding)
    {

        GameMenuItem newMenuItem = AddNewItem();

        newMenuItem.Setup_AxisBinding(labelKey, axisBinding);

        return newMenuItem;
    }

    public GameMenuItem AddToggle(string labelKey, int boolSettingsId)
    {
        GameMenuItem newMenuItem = AddNewItem();

        newMenuItem.Setup_SettingsToggle(labelKey, boolSettingsId);

        return newMenuItem;
    }

    public GameMenuItem AddSlider(string labelKey, int floatSettingsId, bool showMinMax, float min, float max)
    {
        GameMenuItem newMenuItem = AddNewItem();

        newMenuItem.Setup_SettingsSlider(labelKey, floatSettingsId, showMinMax, min, max);

        return newMenuItem;
    }

    public void UpdateLocalizedText()
    {
        foreach (GameMenuItem item in ma_Item)
        {
            item.UpdateLocalizedText();
        }
    }

    /// <summary>
    /// Default margin ratios, replaced together by SetRatios.
    /// </summary>
    float m_SideMarginRatio = 0.2f;
    float m_TopMarginRatio = 0.05f;
    float m_BottomMarginRatio = 0.05f;

    GameMenu m_Menu;

    /// <summary>
    /// None until SetBackPage is called.
    /// </summary>
    MenuPageId m_BackPage = MenuPageId.None;

    bool m_SavePlayerPrefsOnExit;
    /// <summary>
    /// Insertion order is the order GetSelectableItem ranks by.
    /// </summary>
    List<GameMenuItem> ma_Item = new List<GameMenuItem>();
}
