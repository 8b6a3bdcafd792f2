/*
 * Defines the serializable entries an ItemsData asset holds for crests, skins, maps, game modes,
 * currency packs and quality-based view colors, and the ScriptableObject that keeps them as lists
 * edited in the Unity inspector. The lookup methods search these lists by id, scene or enum with
 * List.Find, which returns the first match in list order, so a duplicate id resolves to its
 * earliest entry. The random pickers choose uniformly among every entry of a list. The store item
 * classes read this asset for icons, sort order, quality and base-pack flags.
 */
using System.Collections.Generic;
using UnityEngine;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.Data
{
    [System.Serializable]
    public class CrestDataElement
    {
        public string crestId;
        public Sprite crestIcon;
        public bool crestFromBasePack;
        /// <summary>
        /// Range only limits the inspector slider; code can still assign values outside 0 to 1000.
        /// </summary>
        [Range(0, 1000)] public int sortingOrder;
        public ItemQuality quality;
    }

    [System.Serializable]
    public class SkinDataElement
    {
        /// <summary>
        /// GetSkinTypeById and GetSkinSpriteById match on this field. The spelling is the
        /// serialized field name, so renaming it drops values already saved in assets.
        /// </summary>
        public string skindId;
        public Sprite skinIcon;
        public SkinTypes skinType;
        public bool skinFromBasePack;
        [Range(0, 1000)] public int sortingOrder;
        public ItemQuality quality;
        public SkinRarity rarity;
        public SkinCategory category;
    }

    [System.Serializable]
    public class CurrencyPackDataElement
    {
        public string currencyPackId;
        public Sprite currencyPackIcon;
        public ItemQuality quality;
        public ParticleSystem fxPrefab;
    }
    
    [System.Serializable]
    public class ItemViewSettingsByQuality
    {
        public ItemQuality quality;
        public Color neonColor;
        public Color frameColor;
        public Color backColor1;
        public Color backColor2;
        public Color gradientColor1;
        public Color gradientColor2;
    }

    [System.Serializable]
    public class ItemQualityName
    {
        public ItemQuality quality;
        public string qualityName;
    }

    [System.Serializable]
    public class SkinRarityName
    {
        public SkinRarity rarity;
        public string rarityName;
    }

    [System.Serializable]
    public class SkinCategoryName
    {
        public SkinCategory category;
        public string categoryName;
    }

    [System.Serializable]
    public class MapDataElement
    {
        public string mapId;
        public Sprite mapIcon;
        public bool mapFromBasePack;
        [Range(0, 1000)] public int sortingOrder;
        public Scenes scene;
        public ItemQuality quality;
        public Sprite backForMainMenu;
    }

    [System.Serializable]
    public class GameModeDataElement
    {
        public string gameModeId;
        public Sprite gameModeIcon;
        public GameModes gameMode;
        [Range(0, 1000)] public int sortingOrder;
        public ItemQuality quality;
    }

    [CreateAssetMenu(menuName = "Custom/Items", fileName = "ItemsData", order = 2)]
    public class ItemsData : ScriptableObject
    {
        [Header("Crests")]
        public List<CrestDataElement> crests;
        [Header("Skins")]
        public List<SkinDataElement> skins;
        [Header("Maps")]
        public List<MapDataElement> maps;
        [Header("GameModes")]
        public List<GameModeDataElement> gameModes;

        [Header("Currency packs")]
        public List<CurrencyPackDataElement> currencyPacks;

        [Header("ItemViewSettingsByQuality")]
        public List<ItemViewSettingsByQuality> itemViewSettingsByQuality;

        /// <summary>
        /// GetSkinRarityName passes rarityName to the localization manager as a term key.
        /// </summary>
        public List<SkinRarityName> rarityNames;
        /// <summary>
        /// Unlike rarity names, category names are returned as stored, without translation.
        /// </summary>
        public List<SkinCategoryName> categoryNames;

        public Sprite GetCrestSpriteById(string id)
        {
            CrestDataElement crestDataElement = crests.Find((CrestDataElement c) => c.crestId == id);
            // When no crest matches, the method falls back to the first crest's icon instead of
            // null. This needs a non-empty list, because indexing crests[0] on an empty list
            // throws.
            if (crestDataElement == null) return crests[0].crestIcon;
            return crestDataElement.crestIcon;
        }

        public string GetRandomCrestId()
        {
            // Copies every id into an array and picks a uniform index. Random.Range with int
            // arguments excludes the upper bound, so with 5 crests r is 0 to 4. An empty list
            // gives Range(0, 0), which returns 0, and arr[0] then throws.
            string[] arr = new string[crests.Count];
            for (int i = 0; i < crests.Count; i++)
            {
                arr[i] = crests[i].crestId;
            }
            int r = UnityEngine.Random.Range(0, arr.Length);
            return arr[r];
        }

        public SkinTypes GetSkinTypeById (string id)
        {
            // Find returns null when no skin has this id, and the member access then throws.
            // Callers must pass an id present in skins, and the same holds for the other lookups
            // below that use the Find result directly.
            return skins.Find ((SkinDataElement s) => s.skindId == id).skinType;
        }

        public Sprite GetSkinSpriteById(string id)
        {
            return skins.Find((SkinDataElement s) => s.skindId == id).skinIcon;
        }

        public string GetRandomSkinId()
        {
            // Same uniform pick as GetRandomCrestId, over the skins list.
            string[] arr = new string[skins.Count];
            for (int i = 0; i < skins.Count; i++)
            {
                arr[i] = skins[i].skindId;
            }
            int r = UnityEngine.Random.Range(0, arr.Length);
            return arr[r];
        }

        public string GetSkinRarityName(SkinRarity rarity)
        {
            var skinRarityName = rarityNames.Find((SkinRarityName r) => r.rarity == rarity);
            // With no entry configured for the rarity, the result is an empty string. Otherwise it
            // is the localized text for the stored key.
            if(skinRarityName == null)
            {
                return string.Empty;
            }

            return I2.Loc.LocalizationManager.GetTranslation(skinRarityName.rarityName);
        }

        public string GetSkinCategoryName(SkinCategory category)
        {
            var skinCategoryName = categoryNames.Find((SkinCategoryName c) => c.category == category);
            if (skinCategoryName == null)
            {
                return string.Empty;
            }

            return skinCategoryName.categoryName;
        }

        public Sprite GetMapSpriteById (string id)
        {
            return maps.Find ((MapDataElement m) => m.mapId == id).mapIcon;
        }

        public string GetMapIdByScene (Scenes scene)
        {
            // Returns the id of the first map bound to the scene; maps that share a scene are not
            // told apart.
            return maps.Find ((MapDataElement m) => m.scene == scene).mapId;
        }

        public Sprite GetGameModeSpriteById(string id)
        {
            return gameModes.Find((GameModeDataElement g) => g.gameModeId == id).gameModeIcon;
        }

        public Sprite GetBackForMenuByScene(Scenes scene)
        {
            // Uses the same scene lookup as GetMapIdByScene but returns the main-menu background.
            return maps.Find((MapDataElement m) => m.scene == scene).backForMainMenu;
        }
    }
}
