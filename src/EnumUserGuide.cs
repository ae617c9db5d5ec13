/// <summary>
/// Activity an entry of the user guide points to (UserGuideManager).
/// </summary>
public enum EnumUserGuide
{
	VuotAi,
	DaTau,
	TienThaoLo,
	ThietThap,
	NhiemVuHangNgay,
	NhiemVu7Ngay,
	RenTrangBi,
	CuongHoa,
	DoiTrangBi,
	DoDe,
	KyNang,
	TiemNang,
	VanTieu,
	DoanChu,
	MuaBac,
	TheThang,
	BaoRuong,
	BossHk,
	HoaSon,
	BossBang,
	TongKim,
	BaoThu
}
