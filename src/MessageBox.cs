/*
 * Confirm dialog. SetMessage fills the text lines, Show opens the dialog and focuses firstButton,
 * and the confirm and cancel handlers run the caller's delegate, play a sound and hide the dialog
 * when hideEnabled is set. Hide restores the default layout and clears both delegates, so callers
 * set them again for each use.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MoreMountains.Tools;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using System.Collections.Generic;

public class MessageBox : MonoBehaviour
{
	public List<Text> textList;
    [ReadOnly]
    public bool hideEnabled = true;

	public VoidDelegate confirmDelegate;
	public VoidDelegate cancelDelegate;
	public Button firstButton;
	public Button yesButton;
	public Button noButton;
	public Image goldIcon;

	public virtual void SetMessage(List<string> textContents, bool showIcon = true)
	{
		// textContents must not hold more entries than textList. For example, 2 strings with 4
		// texts show texts 0 and 1 and hide texts 2 and 3.
		for(int i = 0; i < textContents.Count; ++i)
		{
			textList[i].text = textContents[i];
			textList[i].gameObject.SetActive(true);
		}

		for(int i = textContents.Count; i < textList.Count; ++i)
		{
			textList[i].gameObject.SetActive(false);
		}

		goldIcon.gameObject.SetActive(showIcon);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
		confirmDelegate = null;
        cancelDelegate = null;
        yesButton.interactable = true;
        // Yes becomes the default focus again in case a caller changed it.
        firstButton = yesButton;
	}

	public virtual void OnCancel()
	{
		// The delegate runs before Hide, because Hide clears it.
		if(cancelDelegate != null)
			cancelDelegate();
		((EvoUIManager)EvoUIManager.Instance).PlayCancelSfx();
        if(hideEnabled)
			Hide();
	}

	public virtual void OnConfirm()
	{
        if(confirmDelegate != null)
			confirmDelegate();

		((EvoUIManager)EvoUIManager.Instance).PlayConfirmSfx();
		if(hideEnabled)
			Hide();
	}
}
