using System.Collections.Generic;

/// <summary>
/// Tang Kinh Cac (book library) settings: the book item ids for each base stat by book level,
/// the quantity each level needs, and the material that upgrades a book.
/// </summary>
public class TangKinhCacData
{
	public List<string> strength_book;
	public List<string> dexterity_book;
	public List<string> vitality_book;
	public List<string> energy_book;
	public List<int> quantity_require;
	public string material_upgrade;
}
