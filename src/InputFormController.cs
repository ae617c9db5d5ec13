/*
 * Shows a one-line text input form and hands the typed text to the callback given to ShowForm.
 * Empty ok or cancel captions fall back to the shared Confirm and Cancel texts. Submitting runs
 * the callback, then closes the form the same way Cancel does, clearing the input.
 */
using UnityEngine;

public class InputFormController : MonoBehaviour
{
	public delegate void OnSubmit(string str);

	private OnSubmit onSubmit;

	public UIInput input;

	public UILabel lblTitle;

	public UILabel lblOk;

	public UILabel lblCancel;

	public void ShowForm(OnSubmit onSubmit, string title = "", string ok = "", string cancel = "")
	{
		base.gameObject.SetActive(value: true);
		this.onSubmit = onSubmit;
		input.value = string.Empty;
		lblTitle.text = title;
		if (string.IsNullOrEmpty(ok))
		{
			lblOk.text = GameText.Lbl_Confirm;
		}
		else
		{
			lblOk.text = ok;
		}
		if (string.IsNullOrEmpty(cancel))
		{
			lblCancel.text = GameText.Lbl_Cancel;
		}
		else
		{
			lblCancel.text = cancel;
		}
	}

	public void OnClickSubmit()
	{
		onSubmit(input.value);
		OnClickCancel();
	}

	public void OnClickCancel()
	{
		input.value = string.Empty;
		base.gameObject.SetActive(value: false);
	}
}
