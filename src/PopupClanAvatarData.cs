/*
 * Sorts the sprite names of a UI atlas into three static arrays (icons, borders, backgrounds) by
 * the text each name contains, then converts between sprite names and array indices.
 * detectDataByAvailableAtlas must run before the other methods, because they all read the arrays
 * it fills.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PopupClanAvatarData
{
	public static string[] avatarIcon;
	public static string[] avatarBorder;
	public static string[] avatarBackground;

	public enum ClanAvatarClasses {
		Icon,
		Border,
		Background
	}

	public static void detectDataByAvailableAtlas ( UIAtlas atlas ) 
	{
	
		// Fetch an array of sprite names from atlas
		List<string> icons = new List<string>();
		List<string> borders = new List<string>();
		List<string> backgrounds = new List<string>();
		
		for (int i = 0; i < atlas.spriteList.Count; ++i) {
			string name = atlas.spriteList[i].name;
			
			// The checks run in this order, so a name containing more than one marker goes only to
			// the first list it matches. Names that match no marker are left out of all three
			// arrays.
			if (name.IndexOf("icon_guild_2") >= 0) {
				icons.Add(name);
			}
			else if (name.IndexOf("icon_guild_0") >= 0) {
				borders.Add(name);
			}
			else if (name.IndexOf("icon_guild_1") >= 0) {
				backgrounds.Add(name);
			}
		}
	
		avatarIcon = icons.ToArray();
		avatarBorder = borders.ToArray();
		avatarBackground = backgrounds.ToArray();
	}

	public static int avatarIndexByName ( ClanAvatarClasses classType, string name ) 
	{
		// Any class other than Icon or Background falls through to avatarBorder. Array.IndexOf
		// returns -1 when the name is not in the chosen array.
		string[] listData = classType == ClanAvatarClasses.Icon ? avatarIcon : ( ( classType == ClanAvatarClasses.Background ) ? avatarBackground : avatarBorder );
		return System.Array.IndexOf ( listData , name )	;
	}

	public static void setViewObject ( UISprite[] rendererObj , int[] listIndex )
	{
		// The renderer and index arrays must both be in icon, border, background order, and each
		// index must be a valid position in its array.
		AtlasManager.LoadSprite ( rendererObj[0].gameObject , avatarIcon[listIndex[0]]  );
		AtlasManager.LoadSprite ( rendererObj[1].gameObject , avatarBorder[listIndex[1]]  );
		AtlasManager.LoadSprite ( rendererObj[2].gameObject , avatarBackground[listIndex[2]]  );
		
	}

	public static int[] listAvatarIdByName ( string icon, string background, string border )
	{
		// The result is in icon, background, border order, not the icon, border, background order
		// that setViewObject reads.
		return new int[] {
			avatarIndexByName ( ClanAvatarClasses.Icon , icon ),
			avatarIndexByName ( ClanAvatarClasses.Background , background ),
			avatarIndexByName ( ClanAvatarClasses.Border , border )
		};

	}
}
