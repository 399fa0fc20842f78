/*
 * Runs the in-game menu: it builds eleven pages and a shared back button once, moves a pad cursor
 * on each game update, and draws the current page on each GUI pass. OnGameUpdate increments a
 * frame counter (the update seed). The ignore-this-frame checks compare a stored seed against that
 * counter, so a consumed input stays blocked until the next update. Pages are switched through
 * SetPage, so leaving a page can save input settings and entering one refreshes save slots,
 * filters controls and resets the cursor. An item handed to SetItemToValidate gets No and Yes
 * buttons beside it until one is chosen.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMenu {
  private Texture2D m_BackgroundTexture;
  private GUISkin m_GUISkin;
  private bool m_IsActive;
  private float m_ControlHeight;
  private float m_SpacingHeight;
  private int m_ControlPadding;
  private MenuPageId m_CurrentPage;
  /// <summary>
  /// Indexed by casting MenuPageId to int; CreateMenu fills exactly eleven entries, so any page id
  /// used as an index must be below 11.
  /// </summary>
  private List<GameMenuPage> ma_Page = new List<GameMenuPage>();
  private GameMenuItem m_BackButton;
  private string m_LocalizedYes = string.Empty;
  private string m_LocalizedNo = string.Empty;
  private string m_LocalizedLoading = string.Empty;
  private string m_LocalizedPlaytime = string.Empty;
  private string m_LocalizedLevel = string.Empty;
  /// <summary>
  /// Increments on every OnGameUpdate and is reset to 0 by OnGameGUI once it passes 1000000.
  /// </summary>
  public int m_GUIUpdateSeed;
  private GameMenuItem m_SelectedItem;
  private bool m_IgnoreNextMouseUp;
  /// <summary>
  /// These seeds hold the value of m_GUIUpdateSeed at the moment an input was consumed; the input
  /// counts as ignored while the counter still equals it.
  /// </summary>
  private int m_IgnoreMouseUpSeed;
  private int m_IgnoreEscapeSeed;
  private int m_IgnoreActionButtonSeed;
  /// <summary>
  /// Non-null while an item waits for Yes/No confirmation; it switches cursor movement to the
  /// validation phase.
  /// </summary>
  private GameMenuItem m_ItemToValidate;
  private bool m_CursorBackSelection;
  /// <summary>
  /// Row index among the current page's selectable items; m_CursorAltSelection is the column within
  /// that item's targets.
  /// </summary>
  private int m_CursorSelection;
  private int m_CursorAltSelection;
  private GameMenuItem m_CursorSelectedItem;
  /// <summary>
  /// false marks the No button (left), true the Yes button (right).
  /// </summary>
  private bool m_CursorValidationSelection;
  private bool m_CursorValidationFlag;
  /// <summary>
  /// Set to -1 or 1 by MenuPrevious/MenuNext and kept until ResetSecondaryCursor is called.
  /// </summary>
  private float m_SecondaryCursor;
  private MenuSelectionMode m_SelectionMode;
  private Texture2D m_ColorBackgroundTexture = new Texture2D(2,2);
  /// <summary>
  /// With a control height of 80, spacing is 80/8 = 10 and padding is 80/4 = 20.
  /// </summary>
  private float m_ControlHToSpacingRatio = 8.0f;
  private float m_ControlHToPaddingRatio = 4.0f;


public GameMenu(GUISkin skin) {
m_GUISkin = skin;
CreateMenu();
m_BackButton = new GameMenuItem(this);
// The back button's parameter is overwritten with the page's back page on every draw, so Main here
// is only its starting target.
m_BackButton.Setup_Button("TEXT.GAMEMENU.Back", MenuItemCommand.MenuPage, (int)MenuPageId.Main);
m_ColorBackgroundTexture.wrapMode = TextureWrapMode.Repeat;
SetBackgroundColor(new Color(0,0,0));
}

private void ResetCursorSelection() {
m_CursorBackSelection = false;
m_CursorSelection = 0;
m_CursorAltSelection = 0;
m_CursorSelectedItem = null;
m_CursorValidationSelection = false;
}

private void UpdateSelectionMode() {
// Mouse motion wins in a frame: any motion switches to mouse mode and unlocks the cursor. Without
// motion, a directional press switches back to pad mode and locks it.
if (InputManager.GetMouseXDelta() != 0 || InputManager.GetMouseYDelta() != 0) {
if (m_SelectionMode == MenuSelectionMode.Pad) {
m_SelectionMode = MenuSelectionMode.Mouse;

Screen.lockCursor = false;
}
} else {
if (m_SelectionMode == MenuSelectionMode.Mouse) {
if (InputManager.AxisJustPressed(KeyBinding.Right) || InputManager.AxisJustPressed(KeyBinding.Left) ||
InputManager.AxisJustPressed(KeyBinding.Up) || InputManager.AxisJustPressed(KeyBinding.Down)) {
m_SelectionMode = MenuSelectionMode.Pad;

Screen.lockCursor = true;
}
}
}
}

private void UpdateSecondaryCursor() {
if (InputManager.AxisJustPressed(KeyBinding.MenuPrevious)) {
m_SecondaryCursor = -1.0f;
} else if (InputManager.AxisJustPressed(KeyBinding.MenuNext)) {
m_SecondaryCursor = 1.0f;
}
}

public float GetSecondaryCursor() {
return m_SecondaryCursor;
}

public void ResetSecondaryCursor() {
m_SecondaryCursor = 0;
}

private void UpdateCursorActionFlag() {
m_CursorValidationFlag = InputManager.GetActionButtonDown();
}

/// <summary>
/// On the back button only m_BackButton can validate, and that branch does not check
/// IgnoreActionButton. Otherwise both row item and column must match, and a press already
/// acknowledged this frame is refused.
/// </summary>
public bool CursorValidation(GameMenuItem item, int alt = 0) {
if (m_CursorBackSelection) {
return m_CursorValidationFlag && m_SelectionMode == MenuSelectionMode.Pad && item == m_BackButton;
} else {
return m_CursorValidationFlag && m_SelectionMode == MenuSelectionMode.Pad && m_CursorSelectedItem == item && m_CursorAltSelection == alt && !IgnoreActionButton();
}
}

/// <summary>
/// Marking the action button as consumed for this seed stops a second item, checked later in the
/// same GUI pass, from also firing on the same press.
/// </summary>
public void CursorAckValidation() {
m_CursorValidationFlag = false;
SetIgnoreActionButtonThisFrame();
}

public bool CursorValidationForItemValidation(bool b_ValidationOption) {
return m_ItemToValidate != null && m_SelectionMode == MenuSelectionMode.Pad && m_CursorValidationFlag && m_CursorValidationSelection == b_ValidationOption;
}

private void UpdateCursorPosition_ValidationPhase() {
    if (InputManager.AxisJustPressed(KeyBinding.Right)) { // other directions ignored
      m_CursorValidationSelection = true;
    } else if (InputManager.AxisJustPressed(KeyBinding.Left)) {
      m_CursorValidationSelection = false;
    }
}

/// <summary>
/// While an item is selected, pad input does not move the cursor.
/// </summary>
private void UpdateCursorPosition_KeyBindingPhase() {
}

/// <summary>
/// Left past column 0 moves onto the back button when the page has one; Right leaves it again.
/// </summary>
private void UpdateCursorPosition_MenuItemsPhase() {
if (m_CursorBackSelection) {
if (InputManager.AxisJustPressed(KeyBinding.Right)) {
m_CursorBackSelection = false;
}
} else {
if (InputManager.AxisJustPressed(KeyBinding.Up)) {
m_CursorSelection -= 1;
} else if (InputManager.AxisJustPressed(KeyBinding.Down)) {
m_CursorSelection += 1;
} else if (InputManager.AxisJustPressed(KeyBinding.Left)) {
m_CursorAltSelection -= 1;
if (m_CursorAltSelection < 0) {
m_CursorAltSelection = 0;
if (CurrentPageHasBackPage()) {
m_CursorBackSelection = true;
}
}
} else if (InputManager.AxisJustPressed(KeyBinding.Right)) {
m_CursorAltSelection += 1;
}
}

GameMenuPage cp = GetCurrentGameMenuPage();
int countl = 0;
if (cp != null) {
countl = cp.GetSelectableItemCount();
}

// Clamping example: with 5 selectable items, Down at row 4 gives 5, which is clamped back to 4.
// With 0 items the row is only clamped from below and stays 0.
if (m_CursorSelection < 0) {
m_CursorSelection = 0;
} else if (m_CursorSelection >= countl && countl > 0) {
m_CursorSelection = countl-1;
}

int countx = 0;

if (!m_CursorBackSelection) {
// The item is looked up again on every update, so the selection follows changes in which items are
// selectable.
m_CursorSelectedItem = cp.GetSelectableItem(m_CursorSelection);
if (m_CursorSelectedItem != null) {
countx = m_CursorSelectedItem.GetSelectableTargetCount();
}
}

// An item with 3 targets and alt 5 is clamped to 2; an item with no targets, or the back button,
// forces the column to 0.
if (countx > 0) {
if (m_CursorAltSelection >= countx) {
m_CursorAltSelection = countx-1;
}
} else {
m_CursorAltSelection = 0;
}
}

/// <summary>
/// The phases are checked in priority order: pending confirmation, then a selected item, then plain
/// navigation.
/// </summary>
private void UpdateCursorPosition() {
if (m_ItemToValidate != null) {
UpdateCursorPosition_ValidationPhase();
} else if (m_SelectedItem != null) {
UpdateCursorPosition_KeyBindingPhase();
} else {
UpdateCursorPosition_MenuItemsPhase();
}
}

public GameMenuPage GetCurrentGameMenuPage() {
GameMenuPage page = null;
if (m_CurrentPage != MenuPageId.None) {
page = ma_Page[(int)m_CurrentPage];
}
return page;
}

public void SetBackgroundColor(Color color) {
// Four entries fill every pixel of the 2x2 texture, and Apply uploads them before drawing.
m_ColorBackgroundTexture.SetPixels(new Color[] {color,color,color,color});
m_ColorBackgroundTexture.Apply();
}

public void SetBackgroundImage(string imageName) {
// OnGameGUI draws this texture only when its width exceeds 4, so it is skipped while it keeps the
// 4x4 size it is created with.
m_BackgroundTexture = new Texture2D(4, 4);
Game.getInstance().LoadTexture2D(imageName, m_BackgroundTexture);
}

public GameMenuItem GetSelectedItem() {
return m_SelectedItem;
}
public void SelectItem(GameMenuItem item) {
m_SelectedItem = item;
}
public bool IsSelectedItem(GameMenuItem item) {
return m_SelectedItem == item && item != null;
}
public void UnselectItem() {
m_SelectedItem = null;
}

public int GetGUIUpdateSeed() {
return m_GUIUpdateSeed;
}

public bool GetIgnoreNextMouseUp() {
return m_IgnoreNextMouseUp;
}
public void SetIgnoreNextMouseUp(bool ignore) {
m_IgnoreNextMouseUp = ignore;
}
public int GetIgnoreMouseUpSeed() {
return m_IgnoreMouseUpSeed;
}
public void SetIgnoreMouseUpSeed(int seed) {
m_IgnoreMouseUpSeed = seed;
}
public bool IgnoreMouseUp() {
return m_IgnoreMouseUpSeed == m_GUIUpdateSeed;
}
public void SetIgnoreEscapeThisFrame() {
m_IgnoreEscapeSeed = m_GUIUpdateSeed;
}
public bool IgnoreEscape() {
return m_IgnoreEscapeSeed == m_GUIUpdateSeed;
}
public void SetIgnoreActionButtonThisFrame() {
m_IgnoreActionButtonSeed = m_GUIUpdateSeed;
}
public bool IgnoreActionButton() {
return m_IgnoreActionButtonSeed == m_GUIUpdateSeed;
}

/// <summary>
/// Re-enables every control on every page; FilterMenus then switches some of them off again for the
/// current game state.
/// </summary>
public void CleanControlsActivity(){
  for (var i=0;i<ma_Page.Count;i++){
if (ma_Page[i] != null) {
ma_Page[i].SetAllControlsActive();
}

  }

}

/// <summary>
/// Only SaveGame.Tips is switched back on here; other controls disabled here stay off until
/// CleanControlsActivity runs from OnSetActive. With a level loaded and AvailableForSaveLoad false,
/// SaveGame is hidden and its tips are shown.
/// </summary>
public void FilterMenus() {
bool hasLevelLoaded = Game.getInstance().LevelIsLoaded();
bool isCutscenePlaying = Game.getInstance().getDialogPlayer().CutsceneIsPlaying();

bool playerBusy = false;
GameMode mode = Game.getInstance().getMode();
if (mode != null) {
Player stealth_player = mode.GetPlayer();
if (stealth_player != null) {
playerBusy = stealth_player.AvailableForSaveLoad();
}
}

// main menu page
GameMenuPage page = ma_Page[(int)MenuPageId.Main];
if (!hasLevelLoaded) {
page.SetControlActive("TEXT.GAMEMENU.Play", false);
page.SetControlActive("TEXT.GAMEMENU.QuitToMainMenu", false);
}
if (!isCutscenePlaying) {
page.SetControlActive("TEXT.GAMEMENU.SkipCutscene", false);
}

page.SetControlActive("TEXT.GAMEMENU.SaveGame.Tips", false);
if (!playerBusy && hasLevelLoaded) {
page.SetControlActive("TEXT.GAMEMENU.SaveGame", false);
page.SetControlActive("TEXT.GAMEMENU.SaveGame.Tips", true);
} else if (!hasLevelLoaded) {
page.SetControlActive("TEXT.GAMEMENU.SaveGame", false);
}

}

public void OnSetActive() {
Screen.lockCursor = false;
CleanControlsActivity();
// Until preferred languages are set, opening the menu lands on the initial language page instead
// of Main.
if (Game.ArePreferredLanguagesSet()) {
SetPage(MenuPageId.Main);
} else {
SetPage(MenuPageId.InitialLanguage);
}
}

public void CreateMenu() {
Game game = Game.getInstance();
// The count of 11 must cover every MenuPageId used to index ma_Page.
for (int i = 0 ; i < 11 ; i++) {
ma_Page.Add(new GameMenuPage(this));
}

GameMenuPage page;
page = ma_Page[(int)MenuPageId.Main];
page.SetRatios(0.2f, 0.4f, 0.05f);

GamePackage gp = game.GetGamePackage();
if (gp != null) {
string titleKey = gp.GetTitleKey();
Debug.Log("Title key " + gp.GetTitleKey());
page.AddText(titleKey);
}
page.AddButton("TEXT.GAMEMENU.SkipCutscene", MenuItemCommand.SkipCutscene, 0);
page.AddButton("TEXT.GAMEMENU.Play", MenuItemCommand.Play, 0);
page.AddButton("TEXT.GAMEMENU.NewGame", MenuItemCommand.NewGame, 0);
page.AddButton("TEXT.GAMEMENU.LoadGame", MenuItemCommand.MenuPage, (int)MenuPageId.LoadGame);
page.AddButton("TEXT.GAMEMENU.SaveGame", MenuItemCommand.MenuPage, (int)MenuPageId.SaveGame);
page.AddText("TEXT.GAMEMENU.SaveGame.Tips");
page.AddButton("TEXT.GAMEMENU.LevelSelect", MenuItemCommand.MenuPage, (int)MenuPageId.LevelSelect);
page.AddButton("TEXT.GAMEMENU.Editor", MenuItemCommand.Editor, 0);
page.AddButton("TEXT.GAMEMENU.Options", MenuItemCommand.MenuPage, (int)MenuPageId.Options);
page.AddButton("TEXT.GAMEMENU.QuitToMainMenu", MenuItemCommand.QuitToMainMenu, 0);
page.AddButton("TEXT.GAMEMENU.Quit", MenuItemCommand.Quit, 0);

page = ma_Page[(int)MenuPageId.LoadGame];
page.SetRatios(0.2f, 0.05f, 0.05f);
page.AddText("TEXT.GAMEMENU.LoadGame");
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.1", MenuItemCommand.LoadGame, 0);
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.2", MenuItemCommand.LoadGame, 1);
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.3", MenuItemCommand.LoadGame, 2);
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.4", MenuItemCommand.LoadGame, 3);

page.SetBackPage(MenuPageId.Main);

page = ma_Page[(int)MenuPageId.SaveGame];
page.SetRatios(0.2f, 0.05f, 0.05f);
page.AddText("TEXT.GAMEMENU.SaveGame");
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.1", MenuItemCommand.SaveGame, 0);
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.2", MenuItemCommand.SaveGame, 1);
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.3", MenuItemCommand.SaveGame, 2);
page.AddGameSaveButton("TEXT.GAMEMENU.SaveGameSlot.4", MenuItemCommand.SaveGame, 3);
page.SetBackPage(MenuPageId.Main);

page = ma_Page[(int)MenuPageId.LevelSelect];
page.SetRatios(0.2f, 0.05f, 0.05f);
page.AddText("TEXT.GAMEMENU.LevelSelect");

int levelCount = game.LevelList_GetSize();
for (int i = 0; i < levelCount; i++) {
string levelName = game.LevelList_GetLevelName(i);
// Two expected lines halve the font, since OnGUICallback divides the font size by the line count
// (30 becomes 15).
page.AddUnlocalizedButton(levelName, MenuItemCommand.LevelSelect, i).SetExpectedLineCount(2);
}
page.SetBackPage(MenuPageId.Main);

page = ma_Page[(int)MenuPageId.Options];
page.SetRatios(0.2f, 0.25f, 0.25f);
page.AddButton("TEXT.GAMEMENU.Languages", MenuItemCommand.MenuPage, (int)MenuPageId.Language);
page.AddButton("TEXT.GAMEMENU.Controls", MenuItemCommand.MenuPage, (int)MenuPageId.Controls);
page.AddButton("TEXT.GAMEMENU.Accessibility", MenuItemCommand.MenuPage, (int)MenuPageId.Accessibility);
page.SetBackPage(MenuPageId.Main);

page = ma_Page[(int)MenuPageId.InitialLanguage];
page.SetRatios(0.2f, 0.25f, 0.25f);
// When the game and menu language lists differ, the initial language page gets no buttons.
if (game.GameAndMenuLanguageListsMatch()) {
int amountLanguage = game.GetAvailableLanguageCount();
for (int i = 0 ; i < amountLanguage ; i++) {
page.AddSetLanguageButton(game.GetAvailableLanguage(i), MenuItemCommand.SetMenuAndGamePackLanguageAndGo, i);
}
}

page = ma_Page[(int)MenuPageId.Language];
page.SetRatios(0.2f, 0.25f, 0.25f);
// When the lists differ, menu and game-package languages get separate button groups, with the
// package group only when a package exists.
if (game.GameAndMenuLanguageListsMatch()) { // no need to duplicate
page.AddText("TEXT.GAMEMENU.GameLanguage");
int amountLanguage = game.GetAvailableLanguageCount();
for (int i = 0 ; i < amountLanguage ; i++) {
page.AddSetLanguageButton(game.GetAvailableLanguage(i), MenuItemCommand.SetMenuAndGamePackLanguage, i);
}
} else {
page.AddText("TEXT.GAMEMENU.MenuLanguage");
int amountLanguage = game.GetAvailableLanguageCount();
for (int i = 0 ; i < amountLanguage ; i++) {
page.AddSetLanguageButton(game.GetAvailableLanguage(i), MenuItemCommand.SetMenuLanguage, i);
}
if (gp != null) {
page.AddText("TEXT.GAMEMENU.GameLanguage");
amountLanguage = gp.GetAvailableLanguageCount();
for (int i = 0 ; i < amountLanguage ; i++) {
AvailableLanguage language = gp.GetAvailableLanguage(i);
page.AddSetLanguageButton(language.GetNativeName(), MenuItemCommand.SetGamePackLanguage, i);
}
}
}
page.SetBackPage(MenuPageId.Options);

page = ma_Page[(int)MenuPageId.Controls];
page.SetRatios(0.2f, 0.35f, 0.35f);
page.AddButton("TEXT.GAMEMENU.Controls.Keyboard", MenuItemCommand.MenuPage, (int)MenuPageId.ControlsKeyboard);
page.AddButton("TEXT.GAMEMENU.Controls.MouseAndPads", MenuItemCommand.MenuPage, (int)MenuPageId.ControlsMouseJoysticks);
page.SetBackPage(MenuPageId.Options);

page = ma_Page[(int)MenuPageId.ControlsKeyboard];
page.SetRatios(0.2f, 0.15f, 0.15f);
page.AddText("TEXT.GAMEMENU.Controls.KeyBindings");
// Adds twelve key bindings, each labelled from the binding's preference name at index i.
for (int i = 0 ; i < 12 ; i++) {
page.AddKeyBinding("TEXT.GAMEMENU.Controls." + InputManager.GetBindingPrefName(i, 0), i);
}
// OnPageExit calls InputManager.SaveSettings when leaving a page with this flag.
page.SetSavePlayerPrefsOnExit(true);
page.SetBackPage(MenuPageId.Controls);

page = ma_Page[(int)MenuPageId.ControlsMouseJoysticks];
page.SetRatios(0.2f, 0.2f, 0.2f);
page.AddText("TEXT.GAMEMENU.Controls.MouseAndPads");
page.AddSlider("TEXT.GAMEMENU.Controls.Mouse.Sensitivity", Setting.MouseSensivity, true, 1, 10);
page.AddText("TEXT.GAMEMENU.Controls.Camera");
page.AddToggle("TEXT.GAMEMENU.Controls.Camera.InvertY", ToggleSetting.InvertYAxis);
page.AddToggle("TEXT.GAMEMENU.Controls.Camera.ShowCrosshair", ToggleSetting.ShowCrosshair);
page.AddText("TEXT.GAMEMENU.Controls.Axes");
page.AddAxisBinding("ROOT.TEXT.GAMEMENU.Controls.Axis.MoveForward", Axis.UpDown);
page.AddAxisBinding("ROOT.TEXT.GAMEMENU.Controls.Axis.MoveLateral", Axis.RightLeft);
page.AddAxisBinding("ROOT.TEXT.GAMEMENU.Controls.Axis.CameraVertical", Axis.CamUpDown);
page.AddAxisBinding("ROOT.TEXT.GAMEMENU.Controls.Axis.CameraHorizontal", Axis.CamRightLeft);

page.SetSavePlayerPrefsOnExit(true);
page.SetBackPage(MenuPageId.Controls);

page = ma_Page[(int)MenuPageId.Accessibility];
page.SetRatios(0.2f, 0.25f, 0.25f);

page.AddText("TEXT.GAMEMENU.Accessibility.FOV.Tips").SetExpectedLineCount(5);
page.AddSlider("TEXT.GAMEMENU.Accessibility.FOV", Setting.FOV, true, 60, 80).SetExpectedLineCount(5);

page.SetSavePlayerPrefsOnExit(true);
page.SetBackPage(MenuPageId.Options);

}

public bool IsActive() {
return m_IsActive;
}
public void SetActive(bool active) {
m_IsActive = active;
if (active) {
OnSetActive();
} else {
OnSetInactive();
}
}

public void OnSetInactive() {
// The cursor is relocked only when the current mode type is GameMode_PigKilla.
if (Game.getInstance().getModeType() == typeof(GameMode_PigKilla)) {
Screen.lockCursor = true; // need to lock it back
}
}

public void ToggleActivity() {
SetActive(!m_IsActive);
}

public float GetSpacingHeight() {
return m_SpacingHeight;
}

public float GetControlHeight() {
return m_ControlHeight;
}

public void RefreshSaveSlots() {
}

/// <summary>
/// Swaps in m_GUISkin and restores the caller's skin afterwards. The left margin and bottom offset
/// are both Screen.height/6, and each slot stacks two text heights higher. With height 780 and a
/// text height of 30, slot 0 sits at 780-130-60 = 590 and slot 1 at 530.
/// </summary>
public void GUI_GameInfoDisplay(string text, int slot = 0) {
GUISkin skin = GUI.skin;
GUI.skin = m_GUISkin;
int fontSize = Screen.height / 26;
m_GUISkin.label.fontSize = fontSize;
m_GUISkin.label.wordWrap = false;
m_GUISkin.label.alignment = TextAnchor.MiddleCenter;
m_GUISkin.label.padding.top = 0;
m_GUISkin.label.padding.bottom = 0;
m_GUISkin.label.padding.left = 0;
m_GUISkin.label.padding.right = 0;
float startPosX = (Screen.height * 1.0f / 6.0f);
Vector2 contentSize = m_GUISkin.label.CalcSize(new GUIContent(text));
float startPosY = Screen.height - startPosX - (contentSize.y * ((slot+1) * 2));
GUI.Label(new Rect(startPosX, startPosY, contentSize.x * 1.25f, contentSize.y * 1.25f), text);
GUI.skin = skin;
}

/// <summary>
/// Rows share the height left after the top and bottom margins, and each of the n-1 gaps is one
/// eighth of a row. With height 1000, margins 0.4 and 0.05, and 10 active controls: 550/(10+9/8) ≈
/// 49.4 per row, spacing ≈ 6.2, padding 12, font (int)(49.4-24)-2 = 23.
/// </summary>
public void OnGUICallback(GameMenuPage page) {
m_ControlHeight = 0;
m_SpacingHeight = 0;
m_ControlPadding = 0;
float fullWindowH = Screen.height;
float fullWindowW = Screen.width;
float sideRatio = page.GetSideMarginRatio();
float topRatio = page.GetTopMarginRatio();
float bottomRatio = page.GetBottomMarginRatio();
int controlCount = page.GetActiveControlCount();
float availableControlsH = fullWindowH * (1.0f - (topRatio + bottomRatio));
int controlSep = 0;
if (controlCount > 1) {
controlSep = controlCount-1;
}

m_ControlHeight = availableControlsH / (controlCount + (float)(controlSep) / m_ControlHToSpacingRatio);
m_SpacingHeight = m_ControlHeight / m_ControlHToSpacingRatio;
m_ControlPadding = (int)(m_ControlHeight / m_ControlHToPaddingRatio);

float currentX = fullWindowW * sideRatio;
float currentY = fullWindowH * topRatio;
float controlW = fullWindowW * (1.0f - 2.0f * sideRatio);
float controlH = m_ControlHeight;

GUI.skin = m_GUISkin;

int fontSize = (int)(m_ControlHeight - m_ControlPadding * 2) - 2;
if (fontSize < 1) {
fontSize = 1;
}

m_GUISkin.button.padding.top = 0;
m_GUISkin.button.padding.bottom = 0;
m_GUISkin.button.padding.left = m_ControlPadding;
m_GUISkin.button.padding.right = 0;
m_GUISkin.button.alignment = TextAnchor.MiddleLeft;
m_GUISkin.button.fontSize = fontSize;
m_GUISkin.button.wordWrap = true;
m_GUISkin.label.padding.top = 0;
m_GUISkin.label.padding.bottom = 0;
m_GUISkin.label.padding.left = m_ControlPadding;
m_GUISkin.label.padding.right = 0;
m_GUISkin.label.alignment = TextAnchor.MiddleLeft;
m_GUISkin.label.fontSize = fontSize;
m_GUISkin.label.wordWrap = true;
m_GUISkin.horizontalSlider.alignment = TextAnchor.MiddleLeft;



int itemCount = page.GetMenuItemCount();
int lineCountl = 1;
Rect leftButtonRect = new Rect();
Rect rightButtonRect = new Rect();
for (int i = 0 ; i < itemCount ; i++) {
GameMenuItem item = page.GetMenuItem(i);
if (item.IsActive()) {
lineCountl = item.GetExpectedLineCount();
int altFontSize = fontSize / lineCountl;
m_GUISkin.button.fontSize = altFontSize;
m_GUISkin.label.fontSize = altFontSize;


// The No button sits in the left margin and the Yes button in the right margin, on the same row as
// the pending item.
if (m_ItemToValidate == item) {
leftButtonRect = new Rect(m_SpacingHeight, currentY, fullWindowW * sideRatio - 2.0f * m_SpacingHeight, controlH);
// Either a mouse click or a pad confirmation on the matching side triggers each button; No clears
// the pending item, and Yes runs the item's ValidateAction.
if (GUI.Button(leftButtonRect, m_LocalizedNo) || CursorValidationForItemValidation(false)) {
m_ItemToValidate = null;
CursorAckValidation();
}
rightButtonRect = leftButtonRect;
rightButtonRect.x = currentX + controlW + m_SpacingHeight;
if (GUI.Button(rightButtonRect, m_LocalizedYes) || CursorValidationForItemValidation(true)) {
item.ValidateAction();
CursorAckValidation();
}
}

// Inactive items take no row, matching the active count used to size the rows.
item.OnGUICallback(new Rect(currentX, currentY, controlW, controlH));

currentY += controlH + m_SpacingHeight;
}
}
MenuPageId backPage = page.GetBackPage();
// The shared back button is retargeted each draw to the current page's back page.
m_BackButton.SetParameter((int)backPage);

Rect backButtonRect = new Rect();
if (backPage != MenuPageId.None) {
int backButtonFontSize = (int)(fullWindowH / 25);
m_GUISkin.button.padding.top = 0;
m_GUISkin.button.padding.bottom = 0;
m_GUISkin.button.padding.left = 0;
m_GUISkin.button.padding.right = 0;
m_GUISkin.button.alignment = TextAnchor.MiddleCenter;
m_GUISkin.button.fontSize = backButtonFontSize;
// The inset uses screen height on both axes (5%), and the button is 15% of width by 15% of height.
backButtonRect = new Rect(fullWindowH * 0.05f, fullWindowH * 0.05f, fullWindowW * 0.15f, fullWindowH * 0.15f);
m_BackButton.OnGUICallback(backButtonRect);
}

m_GUISkin.button.alignment = TextAnchor.MiddleLeft;
// In pad mode the highlight is a label containing a single space, drawn over the chosen rectangle
// with the skin's label style.
if (m_SelectionMode == MenuSelectionMode.Pad) {
if (m_ItemToValidate != null) {
if (m_CursorValidationSelection) {
GUI.Label(rightButtonRect, " ");
} else {
GUI.Label(leftButtonRect, " ");
}
}


if (m_CursorBackSelection) {
GUI.Label(backButtonRect, " ");
} else if (m_CursorSelectedItem != null) {
Rect validationArea = m_CursorSelectedItem.GetDrawArea(m_CursorAltSelection);
GUI.Label(validationArea, " ");
}
}

}

public bool CurrentPageHasBackPage() {
bool b_Yep = m_CurrentPage != MenuPageId.None && ma_Page[(int)m_CurrentPage].GetBackPage() != MenuPageId.None;
return b_Yep;
}

public void SetItemToValidate(GameMenuItem item) {
m_ItemToValidate = item;
m_CursorValidationSelection = false;
}

/// <summary>
/// The cursor moves before the action flag is sampled, so the GUI pass sees the press at the
/// updated position. A mode switch made here only affects the next update.
/// </summary>
public void OnGameUpdate() {
m_GUIUpdateSeed += 1;
if (m_IsActive) {
if (m_SelectionMode == MenuSelectionMode.Pad) {
UpdateCursorPosition();
UpdateCursorActionFlag();
}
UpdateSelectionMode();
UpdateSecondaryCursor();
}
}


/// <summary>
/// With 40 requests at most and 10 remaining: 1 - 10/40 = 0.75, reported as 75. With no recorded
/// maximum the result is 100.
/// </summary>
public int GetLoadingProgress() {
int amount = 100;
MeshBank mb = Game.getInstance().getMeshBank();
int maxRequestStart = mb.GetLocalMaximumLoadingRequestCount() + SoundManager.GetLocalMaximumLoadingRequestCount();
int finalRequestRemaining = mb.GetLoadingRequestCount() + SoundManager.GetLoadingRequestCount();
if (maxRequestStart > 0) {
float remainProgress = 1.0f - ((float)finalRequestRemaining / (float)maxRequestStart);
amount = (int)(remainProgress * 100);
}
return amount;
}

public void OnGameGUI() {

if (m_IsActive) {

GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_ColorBackgroundTexture);
if (m_BackgroundTexture != null && (m_BackgroundTexture.width > 4)) {
// The image is centered in a square with the shorter screen side: at 1920x1080 the board is 1080
// and offsetX is 420.
float board = Mathf.Min(Screen.width, Screen.height);
float offsetX = 0;
float offsetY = 0;
if (Screen.width > Screen.height) {
offsetX = (Screen.width - board) / 2;
} else {
offsetY = (Screen.height - board) / 2;
}
GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_ColorBackgroundTexture);
GUI.DrawTexture(new Rect(offsetX, offsetY, board, board), m_BackgroundTexture);
}
}

MeshBank mb = Game.getInstance().getMeshBank();
bool b_LoadingMesh = mb.IsLoading();
// && binds tighter than ||, so this reads (no mesh loading and sound requests pending) or
// IsLoadingSound.
bool b_LoadingSound = !b_LoadingMesh && SoundManager.HasLoadingRequests() || Game.getInstance().IsLoadingSound();

bool b_IsLoading = b_LoadingMesh || b_LoadingSound;
// The loading line replaces page drawing and shows even while the menu is inactive.
if (b_IsLoading) {
float screenH = Screen.height;
Rect labelArea = new Rect(0, 0, Screen.width, screenH / 20);
GUI.skin = m_GUISkin;
m_GUISkin.label.fontSize = (int)(screenH / 20);
m_GUISkin.label.alignment = TextAnchor.MiddleLeft;
m_GUISkin.label.padding.top = 0;
m_GUISkin.label.padding.bottom = 0;
m_GUISkin.label.padding.left = 0;
m_GUISkin.label.padding.right = 0;
m_GUISkin.label.alignment = TextAnchor.MiddleLeft;
m_GUISkin.label.wordWrap = true;
int progress = GetLoadingProgress();
GUI.Label(labelArea, m_LocalizedLoading + " ... (" + progress + "%)");
} else if (m_IsActive) {
if (m_CurrentPage != MenuPageId.None) {
if (m_GUIUpdateSeed > 1000000) {
m_GUIUpdateSeed = 0;
}
// A pending ignore is consumed by the first MouseUp event, and the seed is recorded so
// IgnoreMouseUp reports true until the next update.
if (m_IgnoreNextMouseUp && Event.current.type == EventType.MouseUp) {
m_IgnoreNextMouseUp = false;
m_IgnoreMouseUpSeed = m_GUIUpdateSeed;
}

GameMenuPage page = ma_Page[(int)m_CurrentPage];
OnGUICallback(page);
}
}
}

/// <summary>
/// The old page exits before the id changes, and OnPageEnter reads m_CurrentPage, so the assignment
/// must come first.
/// </summary>
public void SetPage(MenuPageId pageId) {
if (m_CurrentPage != MenuPageId.None) {
OnPageExit(m_CurrentPage);
}
m_CurrentPage = pageId;
OnPageEnter(pageId);
}

public void OnPageEnter(MenuPageId pageId) {
m_ItemToValidate = null;

// Save and load slot texts are refreshed on each entry so they reflect the current saves.
if (pageId == MenuPageId.SaveGame || pageId == MenuPageId.LoadGame) {
// refresh save slot display
GameMenuPage page = ma_Page[(int)m_CurrentPage];
int itemCount = page.GetMenuItemCount();
for (int i = 0 ; i < itemCount ; i++) {
GameMenuItem item = page.GetMenuItem(i);
item.RefreshGameSaveText();
}
}
FilterMenus();

// reset cursor selection
ResetCursorSelection();
}

public void OnPageExit(MenuPageId pageId) {
GameMenuPage page = ma_Page[(int)pageId];
// Leaving a page with this flag writes input settings; unselecting stops a key binding in progress
// from carrying onto the next page.
if (page != null && page.GetSavePlayerPrefsOnExit()) {
InputManager.SaveSettings();
}

// to avoid unselect missiunderstanding
UnselectItem();
}


/// <summary>
/// The cached strings stay empty until this runs, so the Yes/No buttons and the loading line show
/// no text before then.
/// </summary>
public void UpdateLocalizedText() {
foreach (GameMenuPage page in ma_Page) {
page.UpdateLocalizedText();
}
m_BackButton.UpdateLocalizedText();

DataTree dt = Game.getDataTree();
m_LocalizedYes = dt.getText("TEXT.GAMEMENU.Yes");
m_LocalizedNo = dt.getText("TEXT.GAMEMENU.No");
m_LocalizedPlaytime = dt.getText("TEXT.GAMEMENU.Playtime");
m_LocalizedLoading = dt.getText("TEXT.GAMEMENU.Loading");
m_LocalizedLevel = dt.getText("TEXT.GAMEMENU.Level");
}

public string GetLocalizedYes() {
return m_LocalizedYes;
}
public string GetLocalizedNo() {
return m_LocalizedNo;
}
public string GetLocalizedLoading() {
return m_LocalizedLoading;
}
public string GetLocalizedPlaytime() {
return m_LocalizedPlaytime;
}
public string GetLocalizedLevel() {
return m_LocalizedLevel;
}

}
