/*
 * Provides a fixed set of built-in map assets that callers read by index, looping from zero to
 * Size minus one and calling Item for each position. The generic base describes an empty
 * collection: Size is zero and Item returns the type's default. The map maker overrides both
 * members so that they expose a list of twelve maps. That list is filled once in the constructor,
 * and its order never changes afterwards.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DraleVik
{
//*******************************
public class IncludedCollectionMakerBase
//*******************************
	<
	T
	>
	where T : TorvaTia.AssetBase
{
//**********************************
	public		IncludedCollectionMakerBase()
//**********************************
	{
	}//end of constructor

//*************
	public virtual	int		Size
//*************
	{
		// A zero size means a caller looping up to Size never calls Item on the base class.
		get
		{ return	0; }
	}//end of Size

//**************************************
	public virtual	T		Item(int index)
//**************************************
	{
		// No items exist in the base collection, so any index yields default(T).
		return	default(T);
	}//end of Item
}//end of class IncludedCollectionMakerBase

//**************************************
public class IncludedMapCollectionMaker :
	IncludedCollectionMakerBase<MapAsset>
//**************************************
{
    /// <summary>
    /// Positions in this list are the indices Item uses: insertion order in the constructor puts
    /// Armory at 0 and Wine Cellar at 11.
    /// </summary>
    List<MapAsset>   maps = new List<MapAsset>();

	//******************************
	public IncludedMapCollectionMaker()
	//******************************
	{
		// Default (included) maps with guids that will be
		// recognized by other players...
		//
		maps.Add(new MapAsset("Armory_VTT146p2048", "Armory",
			14.0274f, new Vector2(0f, 0f),
			"81d4355e-881a-4055-bc21-451ee5837618"
			));
		// Each entry passes two names, a float, a Vector2 and a GUID string, in the same argument
		// order as the entry above.
		maps.Add(new MapAsset("Basic_Tavern113p2048", "Basic Tavern",
			18.1239f, new Vector2(0f, 0f),
			"312d2a85-3b8c-45b1-809d-c28c3d0c09a8"
            ));
        maps.Add(new MapAsset("The_Beckoning_VTT9p1976sq2048", "The Beckoning",
            9.1976f, new Vector2(0f, 0f),
            "9300dd16-d18e-4b56-97b0-3a7dfcfc99af"
            ));
        maps.Add(new MapAsset("Detectives_Office_VTT167p1024", "Detective's Office",
            6.1317f, new Vector2(0f, 0f),
            "83cb4cce-27db-40bf-92df-170e04973024"
            ));
        // This entry's Vector2 argument is (0.5, 0), unlike the (0, 0) given to every other map.
        maps.Add(new MapAsset("Junction31sq2048", "Junction Room",
            31f, new Vector2(0.5f, 0f),
            "359f2f7b-c107-4510-9000-194469df4757"
            ));
        maps.Add(new MapAsset("The_Library_VTT93p2048", "Library",
            22.0215f, new Vector2(0f, 0f),
            "1edf5c9e-1bb3-432b-b2e5-bfa7f08c4d79"
            ));
        maps.Add(new MapAsset("Market_VTT113p2048", "Medieval Market",
            18.1239f, new Vector2(0f, 0f),
            "bd9a7bb9-6988-46f7-83cb-46d34b2778db"
            ));
        maps.Add(new MapAsset("Old_Prison_VTT42p2048", "Old Prison",
            48.7619f, new Vector2(0f, 0f),
            "6be3b2ec-40b2-4f42-847a-9b5d0a5186fa"
            ));
        maps.Add(new MapAsset("River_House_VTT128p2048", "River House",
            16f, new Vector2(0f, 0f),
            "f0eb7d76-9438-47d8-9104-d0d3f6ac2b82"
            ));
        maps.Add(new MapAsset("Sheriffs_Office_VTT100p2048", "Sheriff's Office",
            20.48f, new Vector2(0f, 0f),
            "e8e317b7-fc17-40a4-8104-a0ab3f1deb22"
            ));
        maps.Add(new MapAsset("TheStudy100p2048", "The Study",
            20.48f, new Vector2(0f, 0f),
            "3d5b07d5-c3c9-41cb-9607-e79ebc9aa7a6"
            ));
        maps.Add(new MapAsset("Wine_Cellar167p2048", "Wine Cellar",
            12.2635f, new Vector2(0f, 0f),
            "ff18ee10-fe60-42ad-b0aa-1253906f4c0b"
            ));
    }//end of constructor

//*************
	public override int Size
//*************
	{
		// Reports 12, the number of maps added in the constructor, and stays fixed because nothing
		// else adds to or removes from the list.
		get
		{ return maps.Count; }
	}//end of Size

//**************************************
	public override MapAsset Item(int index)
//**************************************
	{
		// The index must lie from 0 to Size minus one; anything else makes the List indexer throw
		// ArgumentOutOfRangeException.
		return maps[index];
	}//end of Item
}//end of class IncludedMapCollectionMaker
}//end of DraleVik namespace
