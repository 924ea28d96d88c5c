/*
 * Owns the panel switcher and alert controller used to navigate screens; Init creates both and
 * must run before any navigation call.
 */
using UnityEngine;

public class UIManager 
{
	private PopupController popUpController;
	private AlertController alertController;
	public PanelSwitcher panelSwitcher;
	public UIManager(){}

	public  void Init()
	{
		panelSwitcher = new PanelSwitcher ();
       
        alertController = new AlertController ();
	}  

    public void BackClick()
    {
        panelSwitcher.GoToPreviousScreen(1);
    }

    public void HomeClick()
    {
        panelSwitcher.GoToHomeScreen();
    }

	/// <summary>
	/// Wraps the path, identifier and load-source flag in a ScreenTraceClass and has the switcher
	/// load it with no animation, returning the screen's GameObject.
	/// </summary>
	public GameObject CreateScreen(string path,bool isFirst = true, string identifier = "",bool IsLoadFromResources = true)
	{
		ScreenTraceClass screenTrace = new ScreenTraceClass ();
		screenTrace.Path = path;
		screenTrace.Identifier = identifier;
		screenTrace.IsLoadFromResources = IsLoadFromResources;
		return panelSwitcher.LoadScreen(screenTrace,isFirst,true,EScreenAnimation.None);

	}

	public AlertController AlertControllerInstance {
		get {
			return alertController;
		}
	}
}
