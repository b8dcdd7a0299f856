/*
 * Builds a fixed, in-memory catalogue of 192 PortraitAsset entries and exposes it to the generic
 * collection base class as a count plus positional lookup. The constructor fills a private list
 * once, in a set order, and the Size and Item overrides only read that list afterwards, so the
 * index a caller passes always maps to the position of the matching Add call below. Each entry
 * passes the same four constructor arguments: an identifier, a label, a small integer between 0
 * and 4, and a GUID-formatted string. Callers are expected to iterate from 0 up to Size minus one
 * and fetch each entry with Item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraleVik
{
    /// <summary>
    /// Supplies PortraitAsset items to IncludedCollectionMakerBase by overriding its Size and Item
    /// members; it holds no other state than the list built in its constructor, so every instance
    /// carries its own separate copy of the same 192 entries.
    /// </summary>
    public class IncludedPortraitCollectionMaker : IncludedCollectionMakerBase<PortraitAsset>
    {
	    //PORTRAITS
	    private List<PortraitAsset> miniTextures;
		
	    /// <summary>
	    /// Runs all 192 Add calls eagerly, so a new maker costs one list plus 192 PortraitAsset
	    /// constructions up front and nothing is created lazily later.
	    /// </summary>
	    public IncludedPortraitCollectionMaker()
	    {
			// The list must exist before the first Add; without this assignment the first Add call
			// would throw a NullReferenceException, since the field has no initializer.
			miniTextures = new List<PortraitAsset>();
	
			     // Index 0. Argument order for every entry is identifier, label, integer,
			     // GUID-formatted string; keep that order when adding entries, since swapping the
			     // two strings or the integer would still compile only where types happen to
			     // match.
			     miniTextures.Add(
				     new PortraitAsset(
					     "ApeDire",
					     "Ape, Dire",
					     2,
					     "ae4154f6-6f72-4c7e-bb90-4265f78721b8"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Basilisk",
					     "Basilisk",
					     1,
					     "3c91c2d6-9925-4320-8872-90dd539e1431"));
			     // Index 2. Entries are appended in source order and Item reads them back by that
			     // same position, so inserting a new Add anywhere above shifts the index of every
			     // later entry by one.
			     miniTextures.Add(
				     new PortraitAsset(
					     "BatDire",
					     "Bat, Dire",
					     2,
					     "b8de55e8-6cb1-4633-b11b-389785d52d24"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "BoggardShaman",
					     "Boggard Shaman",
					     1,
					     "e08e2777-be3a-4e4c-8c57-e4cb60aa3224"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "BoggardWarrior",
					     "Boggard Warrior",
					     1,
					     "9b542fb1-85b2-4e52-ac87-c0ca05300c97"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "BugbearFlail",
					     "Bugbear with Flail",
					     1,
					     "1cb2f285-cb5f-40d7-9fdb-d22393124de5"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "BugbearHammer",
					     "Bugbear with Hammer",
					     1,
					     "e29a3866-79c2-4482-8dab-8cd13ab8a78b"));
			     // Index 7. This and the next entry share the "Centaur" prefix but have distinct
			     // identifiers and labels, so they remain separate items rather than one item with
			     // two looks.
			     miniTextures.Add(
				     new PortraitAsset(
					     "Centaur",
					     "Centaur",
					     2,
					     "5fea08ab-e204-40fe-9c19-a4cef3db06d7"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "CentaurAtEase",
					     "Centaur at Ease",
					     2,
					     "b245bad4-1028-48a1-8bc1-43b00d2caed9"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Chimera",
					     "Chimera",
					     2,
					     "d9864203-a5ab-4e1a-80e9-9072ef81e058"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Cockatrice",
					     "Cockatrice",
					     1,
					     "5bb78cb6-f4d5-4820-b44f-9f98f219a2df"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Cyclops",
					     "Cyclops",
					     2,
					     "92cf37e7-b0bd-4b5b-9a9b-c2cf2e70ed8a"));
			     // Index 12. The identifier here carries a suffix the label lacks, so identifier
			     // and label do not follow one fixed rule; code that needs one should not derive
			     // it from the other.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DevourerFitted",
					     "Devourer",
					     2,
					     "c6a840e4-7c95-4fd8-9ab2-6266e87b7101"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Doppelganger",
					     "Doppelganger",
					     1,
					     "ce85d2a1-447d-4f31-a3fc-06ea8ba7b8f6"));
			     // Index 14, first of five entries whose identifier is "DragonBlack"; the
			     // identifier repeats, so only the label, the integer or the GUID-formatted string
			     // tells these entries apart. Their integers in list order are 2, 3, 4, 1, 0, so
			     // position in the list is not sorted by that value.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlack",
					     "Dragon, Black, Adult, Mature Adult",
					     2,
					     "6253bed5-1ab3-479e-8b94-5b9a54616601"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlack",
					     "Dragon, Black, Old, Very Old, Ancient",
					     3,
					     "3f9e2023-76e2-4d12-bd6a-c0f4dac2d2a6"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlack",
					     "Dragon, Black, Great Wyrm",
					     4,
					     "c60bb5c5-0ef3-45d6-a1a1-31bdcc9c9066"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlack",
					     "Dragon, Black, Young, Juvenile",
					     1,
					     "a5cc506b-2bdd-4592-875d-4ee4b776b989"));
			     // Index 18. The integer here is 0, the lowest value any entry uses; only four
			     // entries in the whole list have 0, this one, the first DragonWhite entry and the
			     // two Stirge entries.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlack",
					     "Dragon, Black, Wyrmling, Very Young",
					     0,
					     "979983e4-913d-4acd-ae22-2f416938ff6b"));
			     // Index 19, start of four "DragonBlue" entries whose integers run 1, 2, 3, 4 in
			     // list order, unlike the black group above; the gold, green, red and red-flying
			     // groups below follow the same 1 to 4 ascending pattern.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlue",
					     "Dragon, Blue, Wyrmling, Very Young",
					     1,
					     "1cf7d2f6-90ff-45c1-a649-96271df91187"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlue",
					     "Dragon, Blue, Young, Juvenile",
					     2,
					     "5e871b7b-cacd-48a0-8667-d20047dac41c"));
			     // A single entry can cover several stages named in its label, here four stages
			     // under one item, so the number of entries per identifier is not the number of
			     // stages listed.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlue",
					     "Dragon, Blue, Adult, Mature Adult, Old, Very Old",
					     3,
					     "8ec7b100-2e36-4a3c-a84f-28f94a4acbe2"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonBlue",
					     "Dragon, Blue, Ancient, Wyrm, Great Wyrm",
					     4,
					     "a319535c-e0b4-4186-94cc-081d57e6fa8b"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGold",
					     "Dragon, Gold, Wyrmling, Very Young",
					     1,
					     "2f6fa96e-b503-419c-876f-77b7f22328b0"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGold",
					     "Dragon, Gold, Young, Juvenile",
					     2,
					     "510f4648-5623-4bc6-96c7-1fb015653828"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGold",
					     "Dragon, Gold, Adult, Mature Adult, Old, Very Old",
					     3,
					     "b7b8fde3-0330-46a3-bd7b-68b62f3b7c23"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGold",
					     "Dragon, Gold, Ancient, Wyrm, Great Wyrm",
					     4,
					     "362d10ab-cb82-4359-9933-0e67e9cd64da"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGreen",
					     "Dragon, Green, Wyrmling, Very Young",
					     1,
					     "1926184a-13fd-4bb7-be34-3dc7d66a5c11"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGreen",
					     "Dragon, Green, Young, Juvenile",
					     2,
					     "47bfc645-76f9-4497-8f1b-5e080f65a563"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGreen",
					     "Dragon, Green, Adult, Mature Adult, Old, Very Old",
					     3,
					     "a93df040-3373-44d4-ae27-5a73a3006ff1"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonGreen",
					     "Dragon, Green, Ancient, Wyrm, Great Wyrm",
					     4,
					     "b8870419-7f57-4509-80cb-fd92dcad7af2"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRed",
					     "Dragon, Red, Wyrmling, Very Young",
					     1,
					     "32110656-33f6-4294-b375-7c732c665ac4"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRed",
					     "Dragon, Red, Young, Juvenile",
					     2,
					     "1a02e6d0-dec3-483d-8525-6eef24fdeb71"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRed",
					     "Dragon, Red, Adult, Mature Adult, Old, Very Old",
					     3,
					     "57042647-a87a-4dcc-9505-ef3a332c37d2"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRed",
					     "Dragon, Red, Ancient, Wyrm, Great Wyrm",
					     4,
					     "f9b94ff6-cfb6-4baa-a7d6-62d7d0ea2445"));
			     // Index 35. "DragonRedFlying" is a separate identifier from "DragonRed", so code
			     // grouping by identifier treats the flying and standing red dragons as two groups
			     // of four entries each.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRedFlying",
					     "Dragon, Red - Flying, Wyrmling, Very Young",
					     1,
					     "62213f12-811b-4f89-baca-aaa001db8312"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRedFlying",
					     "Dragon, Red - Flying, Young, Juvenile",
					     2,
					     "26cb5d60-d55a-4c11-a62a-b8b07cdccd2c"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRedFlying",
					     "Dragon, Red - Flying, Adult, Mature Adult, Old, Very Old",
					     3,
					     "ecbae106-0d1e-4950-ab0a-b7c09f1ce00b"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonRedFlying",
					     "Dragon, Red - Flying, Ancient, Wyrm, Great Wyrm",
					     4,
					     "5f4d3c47-41c3-4b8e-b273-9d36dfb29090"));
			     // Index 39, start of the four "DragonSkeletal" entries, whose labels name sizes
			     // rather than age stages; their integers are 1, 2, 3, 4 in list order, and the
			     // Gargantuan entry is one of the eight entries that use 4.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonSkeletal",
					     "Dragon, Skeletal, Small, Medium",
					     1,
					     "f80a08ad-2a23-4e5f-81eb-512a50976f18"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonSkeletal",
					     "Dragon, Skeletal, Large",
					     2,
					     "32fa39e8-94d0-463a-9f7c-b1363005afd0"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonSkeletal",
					     "Dragon, Skeletal, Huge",
					     3,
					     "373fd892-89ef-4886-8b11-3776824f59a3"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonSkeletal",
					     "Dragon, Skeletal, Gargantuan",
					     4,
					     "109f3c4a-6157-452f-8416-45e88da5829b"));
			     // Index 43, start of the four "DragonWhite" entries with integers 0, 1, 2, 3; for
			     // the same stage words in the label each value is one lower than in the blue,
			     // gold, green and red groups, e.g. Young, Juvenile is 1 here and 2 there.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonWhite",
					     "Dragon, White, Wyrmling, Very Young",
					     0,
					     "220552d3-41f1-4e1f-9784-cf542b0cc726"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonWhite",
					     "Dragon, White, Young, Juvenile",
					     1,
					     "44e5433d-e267-4958-9418-3d3dabceebfd"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonWhite",
					     "Dragon, White, Adult, Mature Adult, Old, Very Old",
					     2,
					     "9a878601-dbde-496a-af01-fabc9be9fdde"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonWhite",
					     "Dragon, White, Ancient, Wyrm, Great Wyrm",
					     3,
					     "f354c51e-e932-4044-a826-5b6c35b06f05"));
			     // Index 47, first of six Dragonman entries that each use integer 1. This
			     // identifier starts with "Dragon" too, so a prefix match on "Dragon" would also
			     // pick up these six alongside the 33 dragon entries above.
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonmanBronzeWithAxe",
					     "Dragonman, Bronze with Axe",
					     1,
					     "cef69b35-6c68-45e2-aa2c-e0d1fc0c76bf"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonmanBronzeWithSword",
					     "Dragonman, Bronze with Sword",
					     1,
					     "bf719201-a11e-489e-815e-9ab9090fd482"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonmanGoldWithAxe",
					     "Dragonman, Gold with Axe",
					     1,
					     "8787f8b6-520a-4450-ae61-030a66667b20"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonmanGoldWithSword",
					     "Dragonman, Gold with Sword",
					     1,
					     "fcc2c43a-f1dd-40c4-ac6f-fab574cfd10d"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonmanSilverWithAxe",
					     "Dragonman, Silver with Axe",
					     1,
					     "782087d1-53e4-47ec-8d9b-5a78e33d7672"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DragonmanSilverWithSword",
					     "Dragonman, Silver with Sword",
					     1,
					     "1c1a4265-3c30-439c-a630-220677d98236"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Drider",
					     "Drider",
					     2,
					     "23e839ce-b0b1-4b8b-ad8c-67f62ce3e5aa"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DrowFemaleWarrior",
					     "Drow, Female Warrior",
					     1,
					     "b916e753-3f4f-4d8d-a65d-27add917f9ba"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DrowFemaleWizard",
					     "Drow, Female Wizard",
					     1,
					     "f8a5ac46-60ae-4d66-9390-dfe0cdbf6925"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DrowMaleWarrior",
					     "Drow, Male Warrior",
					     1,
					     "ddab939e-0434-41ee-97e6-a739c527018a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "DrowMaleWizard",
					     "Drow, Male Wizard",
					     1,
					     "a49e4edc-707d-4069-a243-b110caa31f77"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Dryad",
					     "Dryad",
					     1,
					     "5110fbdb-6f05-4194-b304-894aaebf9fab"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Dwarf",
					     "Dwarven Warrior",
					     1,
					     "827b7554-0606-4474-96a4-3c70553fddfb"));
			     // Index 60, start of fifteen elemental entries: five identifiers (Air, Earth,
			     // EarthWithTrees, Fire, Water) with three entries each, and every one of those
			     // groups uses integers 1, 2, 3 in that order.
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalAir",
					     "Elemental, Air, Small, Medium",
					     1,
					     "a1f58e28-d3fd-49ba-983d-7011ea2b87e2"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalAir",
					     "Elemental, Air, Large",
					     2,
					     "fa18cda9-b1d4-480f-96b0-6fcb0eb6dede"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalAir",
					     "Elemental, Air, Huge, Greater, Elder",
					     3,
					     "65e76570-70bd-4cde-a8e1-8740afa9f359"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalEarth",
					     "Elemental, Earth, Small, Medium",
					     1,
					     "5b6fb931-5739-44d0-9993-352907d2a8c9"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalEarth",
					     "Elemental, Earth, Large",
					     2,
					     "7b5aaff2-94ac-44ff-ace5-582e3cf5b1de"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalEarth",
					     "Elemental, Earth, Huge, Greater, Elder",
					     3,
					     "3ee4ca72-0fb6-4629-b4fb-68b485831cfd"));
			     // "ElementalEarthWithTrees" is its own identifier, distinct from
			     // "ElementalEarth", so the two earth groups never merge when entries are keyed by
			     // identifier.
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalEarthWithTrees",
					     "Elemental, Earth with Trees, Small, Medium",
					     1,
					     "61e079c0-30e0-4e88-8e4f-bbbb3179f741"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalEarthWithTrees",
					     "Elemental, Earth with Trees, Large",
					     2,
					     "977cf639-9eab-41a7-be8a-92946407a7d2"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalEarthWithTrees",
					     "Elemental, Earth with Trees, Huge, Greater, Elder",
					     3,
					     "695d8245-6f0e-4ba3-bc9f-518120037df8"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalFire",
					     "Elemental, Fire, Small, Medium",
					     1,
					     "c84ad1b9-8ee3-4cf4-8108-97987dc049c6"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalFire",
					     "Elemental, Fire, Large",
					     2,
					     "e03d50ff-6650-4334-b721-374a45b7ba1c"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalFire",
					     "Elemental, Fire, Huge, Greater, Elder",
					     3,
					     "fe78ae82-ad71-44ac-9f59-71bb8c43950c"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalWater",
					     "Elemental, Water, Small, Medium",
					     1,
					     "6acc69d2-ea44-4993-a218-10ab01187309"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalWater",
					     "Elemental, Water, Large",
					     2,
					     "2db451f0-605a-4cb0-a6ad-5285972d30ab"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ElementalWater",
					     "Elemental, Water, Huge, Greater, Elder",
					     3,
					     "167065a6-fe5e-4ea8-8f83-fe08ef600028"));
			     // Index 75. From here on most identifiers appear only once, so each of those
			     // entries stands alone rather than belonging to a staged group.
			     miniTextures.Add(
				     new PortraitAsset(
					     "Elf",
					     "Elf, Warrior",
					     1,
					     "5b3a9b78-2acf-4a16-afb3-19d806fa77a3"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Ettin",
					     "Ettin",
					     2,
					     "07728b36-afda-4af7-b38e-01a27938b5fb"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Gargoyle",
					     "Gargoyle",
					     1,
					     "c06d052a-a01e-4ca3-a7de-c038191c19b7"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GargoyleFlying",
					     "Gargoyle, Flying",
					     1,
					     "f0cf4862-90b2-492e-9219-010b89dccadf"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GelatinousCube",
					     "Gelatinous Cube",
					     2,
					     "f1759d50-46de-4450-a600-7a58e8a2f725"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Ghost",
					     "Ghost",
					     1,
					     "f466cd80-beaf-4dd6-8ec1-5405024a0e1d"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Ghoul",
					     "Ghoul",
					     1,
					     "e653d43e-587c-4255-8b0d-da28258994aa"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GhoulClawsUp",
					     "Ghoul, Claws Up",
					     1,
					     "4453bb98-24a4-4f70-914b-bed1ad8d8170"));
			     // Index 83, first of six giant entries; Cloud and Storm use integer 3 while Fire,
			     // Frost, Hill and Stone use 2.
			     miniTextures.Add(
				     new PortraitAsset(
					     "GiantCloud",
					     "Giant, Cloud",
					     3,
					     "2a927d86-5b75-4720-bc70-fb34da3afa96"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GiantFire",
					     "Giant, Fire",
					     2,
					     "f20be223-faca-404b-bb6c-0aa8e199982e"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GiantFrost",
					     "Giant, Frost",
					     2,
					     "a3d22f63-2c37-42b0-982f-a51ebe93ded0"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GiantHill",
					     "Giant, Hill",
					     2,
					     "ed70ef7f-2740-4cb5-8809-43d4e5d16290"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GiantStone",
					     "Giant, Stone",
					     2,
					     "b102e3e0-8cea-41f0-8c89-99458c04976a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GiantStorm",
					     "Giant, Storm",
					     3,
					     "f316bc18-ab33-4110-9384-30050d5b504f"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GnollWithAxe",
					     "Gnoll, with Axe",
					     1,
					     "840f15fb-c766-4798-9200-7493bcab4a9d"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GnollWithSpear",
					     "Gnoll, with Spear",
					     1,
					     "d70536a7-c0d6-4695-82a2-191b23a29163"));
			     // Index 91. The identifier mentions an axe while the label calls this entry a
			     // leader, so searches by label text and by identifier can return different
			     // results for the same entry.
			     miniTextures.Add(
				     new PortraitAsset(
					     "GoblinWithAxe",
					     "Goblin, Leader",
					     1,
					     "6ac6bbe9-c50e-413b-8c68-c7f63cbd55a5"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GoblinShaman",
					     "Goblin, Shaman",
					     1,
					     "03536026-8af4-481e-b6d1-7e592899025d"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GoblinWithBow",
					     "Goblin, with Bow",
					     1,
					     "e7c63afd-ba4b-482c-9d2d-c65446738142"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "GoblinWithSword",
					     "Goblin, with Sword",
					     1,
					     "d4b54f47-64df-4ea9-9654-21405c9f363d"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Griffon",
					     "Griffon",
					     2,
					     "9c3686e9-6505-4002-bbf1-aa3064a1f687"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HellHound",
					     "Hell Hound",
					     1,
					     "4fff40b2-b158-43d9-94f7-2f3ee3f06e44"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HobgoblinLeader",
					     "Hobgoblin Leader",
					     1,
					     "2d94da21-fc45-429e-8276-8ccf01f7115a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HobgoblinWithBow",
					     "Hobgoblin with Bow",
					     1,
					     "5568aef1-e5ec-4de7-a4a3-55f479208d9c"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HobgoblinWithMace",
					     "Hobgoblin with Mace",
					     1,
					     "a169c24a-ca36-410b-a760-e6762a770bb2"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HobgoblinWithSwordAndAxe",
					     "Hobgoblin with Sword & Axe",
					     1,
					     "627310d2-d3f7-40cb-bed8-7931772bbbff"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HumanBarbarian",
					     "Human Barbarian",
					     1,
					     "506855f2-156f-470a-bfad-17698c028b7e"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HumanFighter",
					     "Human Fighter",
					     1,
					     "210f00c8-ea62-46c6-9856-f9ec96b4f75d"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "HumanWarrior",
					     "Human Warrior",
					     1,
					     "173e060e-5de3-44dd-8482-38bc773c71df"));
			     // Index 104, first of four Kobold entries; the four "KoboldClassic" entries that
			     // follow are separate items with their own identifiers and labels, eight Kobold
			     // entries in all, each with integer 1.
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldLeader",
					     "Kobold Leader",
					     1,
					     "08a99934-bcfa-4caa-a981-37ce1377c797"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldShaman",
					     "Kobold Shaman",
					     1,
					     "243a343c-c0ee-49ab-bec3-32ba44e499de"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldWithBow",
					     "Kobold with Bow",
					     1,
					     "174bee38-9cc7-401c-bf03-88b5192f2573"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldWithSword",
					     "Kobold with Sword",
					     1,
					     "6c85dfd2-704a-460e-937b-470b926d5617"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldClassicLeader",
					     "Kobold, Classic Chieftain",
					     1,
					     "6e14fccf-1366-42d2-a8cc-99d186718532"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldClassicShaman",
					     "Kobold, Classic Shaman",
					     1,
					     "74b252a6-db97-45b3-87a6-58ec4f1d64f9"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldClassicWithBow",
					     "Kobold, Classic with Bow",
					     1,
					     "8e003278-d78e-4e10-884c-768bc5c14906"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "KoboldClassicWithSword",
					     "Kobold, Classic with Sword",
					     1,
					     "20525d89-171f-41db-99fe-3df69e1d4d52"));
			     // Index 112. As with the Devourer entry, the identifier has a suffix that the
			     // plain label lacks.
			     miniTextures.Add(
				     new PortraitAsset(
					     "LichFitted",
					     "Lich",
					     1,
					     "201397c1-aade-4af1-850d-ed09e1067fa6"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "LionDire",
					     "Lion, Dire",
					     2,
					     "619a948b-cfee-43b1-b40d-84fefece9540"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "LizardfolkLeader",
					     "Lizardfolk, Leader",
					     1,
					     "36b7310e-b1fe-4a8a-942e-1ac609bb18a1"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "LizardfolkShaman",
					     "Lizardfolk, Shaman",
					     1,
					     "ac25e195-c69e-4b53-9351-5f939aff7fb7"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "LizardfolkWithJavelin",
					     "Lizardfolk, with Javelin",
					     1,
					     "7f96ece7-996b-442e-a98f-9cc8df8d4f69"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "LizardfolkWithMorningstar",
					     "Lizardfolk, with Morningstar",
					     1,
					     "65812637-db27-464c-b190-fb8146ac9b0a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Manticore",
					     "Manticore",
					     2,
					     "d090025c-5f1a-435a-938b-47cefe81ac45"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ManticoreWithoutWings",
					     "Manticore without Wings",
					     2,
					     "dfbfb455-00a4-4b33-8378-0c4178867bbd"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Medusa",
					     "Medusa",
					     1,
					     "9acb98f3-44af-467b-844a-327b730a1fe8"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Minotaur",
					     "Minotaur",
					     2,
					     "edce8ba6-bcd0-494b-b9f4-00ec44cd2860"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Mummy",
					     "Mummy",
					     1,
					     "e8d28ef5-48d7-4116-af86-8b4c844c322a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "MummyDwarven",
					     "Mummy, Dwarven",
					     1,
					     "a9c6cfe6-7aae-478d-a446-2437ae977677"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "MummyElven",
					     "Mummy, Elven",
					     1,
					     "92a56a73-8d7b-4244-8773-d166f4c32277"));
			     // Index 125. The identifier names a sceptre but the label says Pharaoh, while the
			     // entry at index 127 has a skull-sceptre identifier labelled "Mummy with
			     // Sceptre"; match on the exact field you need, not on shared words.
			     miniTextures.Add(
				     new PortraitAsset(
					     "MummyWithSceptre",
					     "Mummy, Pharaoh",
					     1,
					     "e552bf7c-27c7-405c-a17b-7f9d79032d49"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "MummyWithCeremonialDagger",
					     "Mummy with Dagger",
					     1,
					     "88d488e2-4ccd-4163-8914-988906f25a75"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "MummyWithSkullSceptre",
					     "Mummy with Sceptre",
					     1,
					     "69d779de-10cd-4b23-b599-dfff2c739cfb"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OgreWithClub",
					     "Ogre with Club",
					     2,
					     "5fa5f83a-d4a8-40f6-b9e9-282fac89f145"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OgreWithJavelin",
					     "Ogre with Javelin",
					     2,
					     "29b562e3-56dd-47a6-97a9-b0ad30595b50"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OrcLeader",
					     "Orc Leader",
					     1,
					     "25b4322b-e245-4869-a83e-13eb107ccb2e"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OrcShaman",
					     "Orc Shaman",
					     1,
					     "37a6d1f5-2ef5-4272-a2b4-c7baa1a40288"));
			     // Index 132. The identifier says archer and the label says "with Bow"; both
			     // describe this one entry.
			     miniTextures.Add(
				     new PortraitAsset(
					     "OrcArcher",
					     "Orc with Bow",
					     1,
					     "18fb52be-1350-4829-a044-fd33cf8121fb"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OrcWithClub",
					     "Orc with Club and Shield",
					     1,
					     "d2c8ffbb-5f42-401c-97ba-51f7458c762a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OrcWithFalchion",
					     "Orc with Falchion",
					     1,
					     "90a4fd6b-0d8e-4e03-9c7c-b984bf1f060a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OrcWithSword",
					     "Orc with Sword",
					     1,
					     "7e6e50a2-8a60-4276-93d0-4874461202c0"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OwlbearBeakClosed",
					     "Owlbear with Beak Closed",
					     2,
					     "b16e288c-6b1b-4b9d-9323-c78165ec58f0"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "OwlbearBeakOpen",
					     "Owlbear with Beak Open",
					     2,
					     "51bd56e4-850f-4fae-a04a-17072c14a874"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Pegasus",
					     "Pegasus",
					     2,
					     "2ffb5f88-cae7-483a-a8cb-5fa08f6bfa2f"));
			     // Index 139. Identifier and label use different spellings of the same word, so
			     // comparing them as strings will not find a match.
			     miniTextures.Add(
				     new PortraitAsset(
					     "PhantomArmour",
					     "Phantom Armor",
					     1,
					     "dae10412-3e7e-47d6-b230-397de005d7a5"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "PixieWandDown",
					     "Pixie with Wand Down",
					     1,
					     "5b9abb89-757b-4f41-a608-fde2cddd78fe"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "PixieWandUp",
					     "Pixie with Wand Up",
					     1,
					     "a5e65fce-4b15-40c3-82f0-f1bf102e5df9"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "RakshasaFemale",
					     "Rakshasa, Female",
					     1,
					     "5e086b2c-d67f-4a8d-8dec-d69cd46f3d91"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "RakshasaMale",
					     "Rakshasa, Male",
					     1,
					     "f67e5f85-e095-4202-820b-b81de71990ba"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "RatDire",
					     "Rat, Dire",
					     1,
					     "1e348d2b-200e-4083-af66-ec287699a472"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "RustMonster",
					     "Rust Monster",
					     1,
					     "7e370ec2-abf0-4925-940d-9f75225363b8"));
			     // Index 146. The identifier names a javelin while the label names a spear, and
			     // the next entry's identifier names a double trident while its label says
			     // trident.
			     miniTextures.Add(
				     new PortraitAsset(
					     "SahuaginWithJavelin",
					     "Sahuagin with Spear",
					     1,
					     "a03b8ce4-b3fc-4155-9231-40249cbff90b"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SahuaginWithDoubleTrident",
					     "Sahuagin with Trident",
					     1,
					     "d8ad453f-dfe9-4d6c-b902-8f313991ecec"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Satyr",
					     "Satyr",
					     1,
					     "fc272803-a504-4348-8565-1350990c1609"));
			     // Index 149. Integer 4 here makes this the only entry outside the dragon groups
			     // to use 4; every other non-dragon entry stays between 0 and 3.
			     miniTextures.Add(
				     new PortraitAsset(
					     "SharkDire",
					     "Shark, Dire",
					     4,
					     "e3a63034-db22-464f-b6c2-0d89ac57f7b4"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SkeletalChampion",
					     "Skeletal Champion",
					     1,
					     "7a04f49a-2d68-4efc-8727-a7cf54a54ceb"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Skeleton",
					     "Skeleton",
					     1,
					     "a92916ac-90a0-42b5-b2dd-96764c1f10a0"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SkeletonHalfling",
					     "Skeleton, Halfling",
					     1,
					     "20a278cb-8e47-4d71-a4a0-05a597a2230c"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SkeletonOrc",
					     "Skeleton, Orc",
					     1,
					     "613722bc-c96d-4caf-8d00-9ce761d250f1"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SkeletonSwordmage",
					     "Skeleton, Swordmage",
					     1,
					     "5ee84bc9-06df-400e-90e5-1c7d02357292"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SkeletonHeavyArmour",
					     "Skeleton with Heavy Armor",
					     1,
					     "84ec8c4a-2809-4d47-92fb-a532c054e816"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SkeletonLightArmour",
					     "Skeleton with Light Armor",
					     1,
					     "bc5a8701-c7af-4217-82bb-4250a783d1bb"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "SkeletalMage",
					     "Skeleton, Wizard",
					     1,
					     "e291701a-14c4-4f9c-9d9d-88804b50a32a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Spectre",
					     "Spectre",
					     1,
					     "a60467f3-3c48-41ae-8919-846f847d41d7"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Sphinx",
					     "Sphinx",
					     2,
					     "98910d0b-bac4-4402-bd4f-e4b91f384c5b"));
			     // Index 160. This and the next entry, index 161, both use integer 0, the only
			     // non-dragon entries with that value.
			     miniTextures.Add(
				     new PortraitAsset(
					     "StirgeGreen",
					     "Stirge, Green",
					     0,
					     "118466a5-07f0-49b7-8895-1ead1171f9fb"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "StirgeViolet",
					     "Stirge, Violet",
					     0,
					     "7c4cd8da-654e-4800-8340-3f56fca79f18"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TieflingFemaleArmour",
					     "Tiefling, Female in Armor",
					     1,
					     "448b976b-e575-45e8-a235-21e4186fd096"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TieflingFemaleRobe",
					     "Tiefling, Female in Robe",
					     1,
					     "588b513a-1600-4ff5-81a2-6d2990ab680a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TieflingMale",
					     "Tiefling, Male",
					     1,
					     "ae8b9760-d41b-4371-bda2-66e2717a3026"));
			     // Index 165. The integer 3 puts this among the few non-dragon, non-elemental
			     // entries with 3, alongside the cloud and storm giants.
			     miniTextures.Add(
				     new PortraitAsset(
					     "Treant",
					     "Treant",
					     3,
					     "cd4dffd9-9b7e-41c9-8b82-ece1363a965f"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TroglodyteWithAxe",
					     "Troglodyte with Axe",
					     1,
					     "832174e9-7dcb-4d1c-a83b-0c395c014bac"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TroglodyteWithSwordAndShield",
					     "Troglodyte with Sword",
					     1,
					     "bb93fa59-fbc2-4725-9cfe-12e7c2785167"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Troll",
					     "Troll",
					     2,
					     "83088979-141a-4565-9d7d-55e9833fb0e6"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TrollWithClub",
					     "Troll with Club",
					     2,
					     "ef62aafd-a6bd-48c8-bfc9-fcb339a295c2"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TrollWithSpear",
					     "Troll with Spear",
					     2,
					     "e1b4632f-e4e1-437f-a6e3-b42c56f28334"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "TrollWithSword",
					     "Troll with Sword",
					     2,
					     "07789e60-3123-4c07-ab4c-aa12563defc4"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Unicorn",
					     "Unicorn",
					     2,
					     "9ed1bbc7-e8a2-4735-a797-e116143f93a9"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "VampireFemale",
					     "Vampire, Female",
					     1,
					     "1f82bbd4-3996-42e0-a3e4-358f1aa48be7"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "VampireMale",
					     "Vampire, Male",
					     1,
					     "13594fef-3eb0-47cf-86fb-594153c0ae9a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "VegepygmyWithDagger",
					     "Vegepygmy with Dagger",
					     1,
					     "475be036-9df6-4b1e-b731-826104bf4b1c"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "VegepygmyWithSpear",
					     "Vegepygmy with Spear",
					     1,
					     "542df739-68ff-4266-863a-2a032f90ac10"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Werebear",
					     "Werebear",
					     2,
					     "60fed71f-6301-41a1-b9e6-4e65cfb11d05"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Wererat",
					     "Wererat",
					     1,
					     "e24bc443-3727-449b-8838-5dd2e1279ff6"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Werewolf",
					     "Werewolf",
					     1,
					     "f14b6783-2ac0-4944-8edf-f416738afe55"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Wight",
					     "Wight",
					     1,
					     "bf792156-df7c-448f-acc9-ed0de7ced8f1"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "WightOnPedestal",
					     "Wight on Pedestal",
					     1,
					     "93d67aea-db8a-4496-8dcc-1d8aa26173ba"));
			     // Index 182. The label carries a hyphen and an apostrophe while the identifier
			     // has neither, so any code that turns labels into identifiers must drop
			     // punctuation to match.
			     miniTextures.Add(
				     new PortraitAsset(
					     "WillOWisp",
					     "Will-O'-Wisp",
					     1,
					     "c3eb0c6d-393a-40f1-8295-0c584f118b53"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "WolfDire",
					     "Wolf, Dire",
					     2,
					     "4f878972-b02a-4553-b6ac-c47de02ca8d8"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "WolfDireDark",
					     "Wolf, Dire - Dark",
					     2,
					     "130a1c36-0d2c-431f-a1da-7ea4c44fd57a"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "Wraith",
					     "Wraith",
					     1,
					     "c3dd4826-29f6-4fdf-85da-c07a104e3f76"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ZombieCold",
					     "Zombie, Cold",
					     1,
					     "ecd1ff54-ee15-484e-a64d-0545fa1d2046"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ZombieElven",
					     "Zombie, Elven",
					     1,
					     "78a6f6c3-1b62-4476-8ef1-a261a8ff27be"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ZombieGnomish",
					     "Zombie, Gnome",
					     1,
					     "d4d0304e-6be2-45fe-8c8d-fce784975e63"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ZombieMissingLimb",
					     "Zombie, Missing Limb",
					     1,
					     "b5a573ae-67a3-4183-9f15-461f973f9e15"));
			     miniTextures.Add(
				     new PortraitAsset(
					     "ZombieArmoured",
					     "Zombie with Armor",
					     1,
					     "8bea0cf4-3eeb-4626-a3a3-9d30afba18af"));
			     // Index 191, the last entry; after this call the list holds 192 items, so Size
			     // returns 192 and the highest valid index for Item is 191.
			     miniTextures.Add(
				     new PortraitAsset(
					     "ZombieWithClub",
					     "Zombie with Club",
					     1,
					     "758bfd19-b53f-435c-84f2-03bbb0628ffd"));
		}
		
		/// <summary>
		/// Reports how many entries Item can return; with the constructor above this is 192, and it
		/// stays that value because nothing outside the constructor changes the list.
		/// </summary>
		public override int Size
	    {
		    get
		    {
			    // Reads the list's live count instead of a stored number, so adding or removing an
			    // Add call in the constructor updates Size without any other edit.
			    return miniTextures.Count;
		    }
	    }

		/// <summary>
		/// Returns the entry at a zero-based position that matches the order of the constructor's
		/// Add calls, e.g. Item(0) gives the "ApeDire" entry and Item(191) gives the
		/// "ZombieWithClub" entry.
		/// </summary>
		public override PortraitAsset Item(int index)
	    {
		    // No range check is done here; the List indexer throws ArgumentOutOfRangeException for
		    // a negative index or one at or above Size, for example Item(192). The stored entry
		    // itself is returned, not a new one, so repeated calls with one index give the same
		    // object.
		    return miniTextures[index];
	    }
	}
}
