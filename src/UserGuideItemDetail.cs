/*
 * Shows one user-guide entry. LoadData keeps the item, then uses its Type to set the icon sprite
 * through AtlasManager and the name label's text. Two switches over the same set of EnumUserGuide
 * values map each type to a sprite suffix and to a GameText string.
 */
using UnityEngine;

public class UserGuideItemDetail : MonoBehaviour
{
	public GameObject Icon;
	public GameObject LblName;
	/// <summary>
	/// Holds the last item passed to LoadData; the two lookups use only its Type.
	/// </summary>
	public UserGuideItemData _item;

	public void LoadData (UserGuideItemData item)
	{
        _item = item;
		AtlasManager.LoadSprite (Icon, GetStringByType (item.Type));
		// LblName must have a UILabel component for the name to be set.
		LblName.GetComponent<UILabel> ().text = GetNameByType (item.Type);
	}

	/// <summary>
	/// Builds the sprite name by appending a suffix for each type to thumb_alert_; for example,
	/// TongKim gives thumb_alert_tongkim. A type with no case returns the bare prefix.
	/// </summary>
	private string GetStringByType (EnumUserGuide type)
	{
        string str = "thumb_alert_";
		switch (type) {
		case EnumUserGuide.VuotAi:         
            str += "vuotai"; 
            break;
        case EnumUserGuide.DaTau:  
            str += "datau";
			break;
		case EnumUserGuide.TienThaoLo:     
            str += "tienthaolo";  
            break;
        case EnumUserGuide.ThietThap:      
            str += "thietthap"; 
            break;
        // Several suffixes differ from the enum name: NhiemVuHangNgay gives nvhangngay,
        // NhiemVu7Ngay gives sk7ngay, RenTrangBi gives thoren and DoDe gives detu. The sprite
        // names must follow this table and cannot be built from the name.
        case EnumUserGuide.NhiemVuHangNgay:
            str += "nvhangngay";
			break;
        case EnumUserGuide.NhiemVu7Ngay: 
            str += "sk7ngay"; 
            break;
        case EnumUserGuide.RenTrangBi:     
            str += "thoren"; 
            break;
        case EnumUserGuide.CuongHoa:       
            str += "cuonghoa"; 
            break;
        case EnumUserGuide.DoiTrangBi:     
            str += "doitrangbi"; 
            break;
        case EnumUserGuide.DoDe:           
            str += "detu"; 
            break;
        case EnumUserGuide.KyNang:         
            str += "kynang"; 
            break;
        case EnumUserGuide.TiemNang:       
            str += "tiemnang"; 
            break;
		case EnumUserGuide.VanTieu:        
            str += "vantieu";
			break;
        case EnumUserGuide.DoanChu:        
            str += "doanchu"; 
            break;
        case EnumUserGuide.MuaBac:         
            str += "muabac"; 
            break;
        case EnumUserGuide.TheThang:       
            str += "thethang"; 
            break;
        case EnumUserGuide.BaoRuong:       
            str += "baoruong"; 
            break;
        case EnumUserGuide.BossHk:         
            str += "bosshk"; 
            break;
        case EnumUserGuide.HoaSon:         
            str += "hoason"; 
            break;
        case EnumUserGuide.BossBang:       
            str += "bossbang"; 
            break;
        case EnumUserGuide.TongKim:        
            str += "tongkim"; 
            break;
		case EnumUserGuide.BaoThu:
			str += "baothu";
			break;
		}
		return str;
	}

	/// <summary>
	/// Starts empty, so a type with no case produces an empty label.
	/// </summary>
	private string GetNameByType (EnumUserGuide type)
	{
		string str = string.Empty;
		// Covers the same types as GetStringByType; a new EnumUserGuide value needs a case in both
		// switches to get both an icon and a name.
		switch (type) {
		case EnumUserGuide.VuotAi:         
            str += GameText.Guide_VuotAi; 
            break;
        case EnumUserGuide.DaTau:          
            str += GameText.Guide_DaTau; 
            break;
        case EnumUserGuide.TienThaoLo:     
            str += GameText.Guide_TienThaoLo; 
            break;
        case EnumUserGuide.ThietThap:           
            str += GameText.Guide_ThietThap;
			break;
        case EnumUserGuide.NhiemVuHangNgay:
            str += GameText.Guide_NhiemVuHangNgay;
			break;
        case EnumUserGuide.NhiemVu7Ngay:
            str += GameText.Guide_NhiemVu7Ngay;
			break;
        case EnumUserGuide.RenTrangBi:
            str += GameText.Guide_RenTrangBi;
			break;
        case EnumUserGuide.CuongHoa:
            str += GameText.Guide_CuongHoa;
			break;
        case EnumUserGuide.DoiTrangBi:
            str += GameText.Guide_DoiTrangBi;
			break;
        case EnumUserGuide.DoDe:
            str += GameText.Guide_DoDe;
			break;
        case EnumUserGuide.KyNang:
            str += GameText.Guide_KyNang;
			break;
        case EnumUserGuide.TiemNang:
            str += GameText.Guide_TiemNang;
			break;
		case EnumUserGuide.VanTieu:
			str += GameText.Guide_VanTieu;
			break;
		case EnumUserGuide.DoanChu:           
            str += GameText.Guide_DoanChu; 
            break;
        case EnumUserGuide.MuaBac:            
            str += GameText.Guide_MuaBac; 
            break;
        case EnumUserGuide.TheThang:          
            str += GameText.Guide_TheThang; 
            break;
        case EnumUserGuide.BaoRuong:          
            str += GameText.Guide_BaoRuong; 
            break;
        case EnumUserGuide.BossHk:            
            str += GameText.Guide_BossHk;
			break;
        case EnumUserGuide.HoaSon:            
            str += GameText.Guide_HoaSon;
			break;
        case EnumUserGuide.BossBang:          
            str += GameText.Guide_BossBang;
			break;
        case EnumUserGuide.TongKim:           
            str += GameText.Guide_TongKim; 
            break;
		case EnumUserGuide.BaoThu:           
			str += GameText.Guide_BaoThu; 
            break;
		}
		return str;
	}
}
