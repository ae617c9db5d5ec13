// File path: Assets/Scripts/MysticClassSelectionController.cs
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a ring of class buttons that fly out from the centre and, once one is clicked, fly back in
/// before the chosen class code goes to the callback and the panel closes. ShowClassSelection
/// builds the buttons once, stores the callback and starts the opening animation; a click starts
/// the closing one; Update plays both over duration seconds, with isShow choosing the direction.
/// </summary>
public class MysticClassSelectionController : MonoBehaviour 
{
	public delegate void OnSubmit(string name);
	private OnSubmit onSubmit;

	public GameObject BtnClassPrefab;
	public Transform SelectClassGroup;

	private bool isInit;

	private List<GameObject> listSelectButton = new List<GameObject>();
	
	private float _time;
	private bool onAnimation;
	private float angle;
	private float range = 200;
	
	private float duration = 0.5f;
	private float rotateAngle = 180;
	
	/// <summary>
	/// Parallel to listClassCode by index: entry i labels the button of code i.
	/// </summary>
	private List<string> listClassName = new List<string>() {
		GameText.CLASS_THIEULAM,
		GameText.CLASS_CAIBANG,
		GameText.CLASS_NGAMY,
		GameText.CLASS_DUONGMON,
		GameText.CLASS_VODANG,
		GameText.CLASS_THIENVUONG,
		GameText.CLASS_THIENNHAN,
		GameText.CLASS_THUYYEN,
		GameText.CLASS_NGUDOC,
	};
	
	private List<string> listClassCode = new List<string>() {
		"thieulam",
		"caibang",
		"ngamy",
		"duongmon",
		"vodang",
		"thienvuong",
		"thiennhan",
		"thuyyen",
		"ngudoc",
	};

	private void Init()
	{
		// Integer division, so the spacing is in whole degrees: 9 classes give 40.
		angle = 360 / listClassCode.Count;
		for (int i = 0; i < listClassCode.Count; i++)
		{
			GameObject obj = GameObject.Instantiate(BtnClassPrefab);
			obj.transform.parent = SelectClassGroup;
			obj.transform.localScale = new Vector3(1, 1, 1);
			// The object name carries the class code; OnClickBtnClassSelection reads it back as
			// the selection and to build the active sprite name.
			obj.name = listClassCode[i];
            obj.GetComponent<UIWidget>().depth = 111;
            obj.GetComponent<UIButton>().normalSprite = string.Format("create_bt_{0}_none", listClassCode[i]);
            obj.GetComponent<UIButton>().hoverSprite = string.Format("create_bt_{0}_active", listClassCode[i]);
            obj.GetComponent<UIButton>().pressedSprite = string.Format("create_bt_{0}_active", listClassCode[i]);
            obj.transform.GetChild(0).GetComponent<UILabel>().text = listClassName[i];
			obj.transform.localPosition = Vector3.zero;

			listSelectButton.Add (obj);
		}
	}
	
	public void ShowClassSelection(OnSubmit _onSubmit)
	{
		// Buttons are made on the first call only; later calls reuse them.
		if (!isInit)
		{
			Init();
			isInit = true;
		}
		
		onSubmit = _onSubmit;
		
		this.gameObject.SetActive(true);
		Show();
	}

	private void Show()
	{
		isShow = true;
		_time = duration;
		onAnimation = true;
		for (int i = 0; i < listSelectButton.Count; i++)
		{
			// Clears the rotation and the active look left by a previous pick.
			listSelectButton[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
			listSelectButton[i].GetComponent<UIButton>().normalSprite = string.Format("create_bt_{0}_none", listClassCode[i]);
		}
	}
	
	private void Hide()
	{
        isShow = false;
		_time = duration;
		onAnimation = true;

        for (int i = 0; i < listSelectButton.Count; i++)
        {
            // Labels stay hidden until an opening animation ends.
            listSelectButton[i].transform.GetChild(0).gameObject.SetActive(false);
        }
    }

	private string selectName = string.Empty;

    private bool isShow = true;

    private void Update()
	{
		if(onAnimation)
		{
			_time -= Time.deltaTime;
            if (_time <= 0)
            {
                // Clamped so this frame's lerps land exactly on the end pose (t = 0).
                _time = 0;
				onAnimation = false;
				
				if(!isShow)
				{
					// The callback gets the class code, not the display name.
					if (onSubmit != null)
						onSubmit(selectName);
					
					this.gameObject.SetActive(false);
				}
				else
				{
					for(int i = 0 ; i<listSelectButton.Count ; i++)
					{
						listSelectButton[i].transform.GetChild(0).gameObject.SetActive(true);
					}
				}
			}
			
			// _time / duration falls from 1 to 0, so each lerp runs from its second argument to
			// its first: opening turns the group from 180 to 0 degrees, closing from 0 to 180.
			SelectClassGroup.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(new Vector3(0, 0, (!isShow) ? rotateAngle : 0)), Quaternion.Euler(new Vector3(0, 0, (!isShow) ? 0 : rotateAngle)), _time / duration);
			
			for(int i = 0 ; i<listSelectButton.Count ; i++)
			{
				Vector3 pos = Vector3.zero;
				// Button i sits i * angle degrees clockwise from the top, range from the centre:
				// button 1, at 40 degrees, ends at about (128.6, 153.2).
				pos.x = range * Mathf.Sin((i * angle).ToRadians());
				pos.y = range * Mathf.Cos((i * angle).ToRadians());
				
				listSelectButton[i].transform.localPosition = Vector3.Lerp(((!isShow) ? Vector3.zero : pos), ((!isShow) ? pos : Vector3.zero), _time / duration);
				listSelectButton[i].transform.localRotation = Quaternion.Lerp(Quaternion.Euler(new Vector3(0, 0, (!isShow) ? -180 : 0)), Quaternion.Euler(new Vector3(0, 0, (!isShow) ? 0 : -180)), _time / duration);
			}
		}
	}
	
	public void OnClickBtnClassSelection(GameObject obj)
	{
        // Draws the clicked button above the others (depth 111) while the ring closes.
        obj.GetComponent<UIWidget>().depth = 112;
        obj.GetComponent<UIButton>().normalSprite = string.Format("create_bt_{0}_active", obj.name);
		selectName = obj.name;
        Hide();
    }
}
