/*
 * Carries one book row's display values from TKCPopupController to its row widget. The widget
 * draws the icon, name, held and used counts and points, and enables use only on the next book to
 * learn.
 */
using UnityEngine;

public class TkcBook {
	public string Name { get; set; }
	public string Code { get; set; }
	public int Quantity { get; set; }
	public int BookMaxUse { get; set; }
	public int BookUsed { get; set; }
	public int Point { get; set; }
	public bool onLearn { get; set; }
	public bool complete { get ; set; }
	public string strPoint { get; set; }
}

public class TKCSingleBookObject : MonoBehaviour {

	public GameObject Complete;
	public GameObject Icon;
	public UILabel LblName;
	public UILabel LblQuantity;
	public UILabel LblPoint;

	public UIButton BtnUse;

	public TkcBook singleBook;

	public void LoadSingleBook(TkcBook book) {
		singleBook = book;
		AtlasManager.LoadSprite (Icon, book.Code);
		LblName.text = book.Name;
		System.Text.StringBuilder builder = new System.Text.StringBuilder ();
		// A held count of zero or less turns red, otherwise green; the color tag closes after the
		// number.
		builder.AppendFormat (GameText.LBL_QUANTITY + ": {0}[-]\n", book.Quantity <= 0 ? "[ff0000]" + book.Quantity : "[00ff00]" + book.Quantity);
		builder.AppendFormat (GameText.Lbl_Using + ": {0}/{1}", book.BookUsed, book.BookMaxUse);
		LblQuantity.text = builder.ToString ();
		LblPoint.text = book.strPoint;

		// As the controller sets them, onLearn and complete never both hold for one row.
		BtnUse.isEnabled = book.onLearn;
		Complete.SetActive (book.complete);
	}
}
