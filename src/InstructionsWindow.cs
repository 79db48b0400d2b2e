/*
 * Shows either the keyboard help panels or the controller help panels and hides the other set,
 * choosing by whether a controller is present.
 */
using UnityEngine;
using System.Collections.Generic;
using MoreMountains.Tools;

public class InstructionsWindow : MonoBehaviour
{
	public List<RectTransform> keyboardModePanels;
	public List<RectTransform> controllerModePanels;

	/// <summary>
	/// The check runs on every enable, so the panels follow a controller that is connected or
	/// removed between openings.
	/// </summary>
	protected void OnEnable()
	{
		if(EvoManager.HasController())
		{
			SetToControllerMode();
		}
		else
		{
			SetToKeyboardMode();
		}
	}

	public void SetToControllerMode()
	{
		foreach(RectTransform panel in keyboardModePanels)
		{
			panel.gameObject.SetActive(false);
		}
		foreach(RectTransform panel in controllerModePanels)
		{
			panel.gameObject.SetActive(true);
		}
	}

	public void SetToKeyboardMode()
	{
		foreach(RectTransform panel in keyboardModePanels)
		{
			panel.gameObject.SetActive(true);
		}
		foreach(RectTransform panel in controllerModePanels)
		{
			panel.gameObject.SetActive(false);
		}
	}
}
