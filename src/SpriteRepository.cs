/*
 * Keeps process-wide caches of sprites and textures loaded from Resources folders and from asset
 * bundles, and serves them by name. The dictionaries are static, so Awake fills each folder only
 * the first time an instance wakes, and the outer dictionary keyed by folder path doubles as the
 * record of loaded folders. The static getters look up the folder and then the name, and they log
 * an error and return null on a miss. The two coroutines add textures from downloaded bundles and
 * report completion through the DownloadOperation they are given.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteRepository : MonoBehaviour {

	/// <summary>
	/// These bundle names are passed to LoadAssetBundleAsync together with the caller's file name.
	/// </summary>
	private const string assetSkinBundle = "skins-bundle";
	private const string assetNewsPopupBundle = "news-popup-bundle";
	/// <summary>
	/// The outer key is the Resources folder path and the inner key is the sprite name.
	/// </summary>
	private static Dictionary<string, Dictionary<string, Sprite>> dict = new Dictionary<string, Dictionary<string, Sprite>>();
	/// <summary>
	/// Skin textures from the default folder and from the skin bundle share this map, so
	/// GetSkinTexture can serve either.
	/// </summary>
	private static Dictionary<string, Texture2D> dictSkinTexture = new Dictionary<string, Texture2D>();
	private static Dictionary<string, Texture2D> dictNewsPopupTexture = new Dictionary<string, Texture2D>();
	private static string pathSkinDefault = "Sprites/Skins_Default/";
	private static string pathMap = "Sprites/Maps/";
	private static string pathUI = "Sprites/shopicons";
	private static string pathWeaponItemSprite = "Sprites/weapons";
	private static string pathSkillSprite = "Sprites/skills";
    private static string pathCharacterSprite = "Sprites/characters";
	private static string pathSkinIcon = "Sprites/skin_icons";
	private static string pathFlags = "Sprites/flags";
	public static SpriteRepository Instance;
	public static bool skinBundleLoaded = false;
	public static bool newsPopupBundleLoaded = false;

	private void Awake() {
		// On a headless server nothing is loaded and Instance is not set here, so each getter
		// there logs an error and returns null.
		if (OverloadSFS.isServerHeadless) {
			return;
		}


		Instance = this;
		if (!dict.ContainsKey(pathWeaponItemSprite)) {

			Sprite[] sprites = Resources.LoadAll<Sprite>(pathWeaponItemSprite);
			Dictionary<string, Sprite> dictGunSprites = new Dictionary<string, Sprite>();
			for (int i = 0; i < sprites.Length; i++) {
				// Dictionary.Add throws on a repeated key, so sprite names within one folder must
				// be unique.
				dictGunSprites.Add(sprites[i].name, sprites[i]);
			}
			dict.Add(pathWeaponItemSprite, dictGunSprites);
		}

		if (!dict.ContainsKey(pathSkillSprite)) {

			Sprite[] sprites = Resources.LoadAll<Sprite>(pathSkillSprite);
			Dictionary<string, Sprite> dictSkillSprites = new Dictionary<string, Sprite>();
			for (int i = 0; i < sprites.Length; i++) {
				dictSkillSprites.Add(sprites[i].name, sprites[i]);
			}
			dict.Add(pathSkillSprite, dictSkillSprites);
		}

		if (!dict.ContainsKey(pathCharacterSprite)) {

			Sprite[] sprites = Resources.LoadAll<Sprite>(pathCharacterSprite);
			Dictionary<string, Sprite> dictSkillSprites = new Dictionary<string, Sprite>();
			for (int i = 0; i < sprites.Length; i++) {
				dictSkillSprites.Add(sprites[i].name, sprites[i]);
			}
			dict.Add(pathCharacterSprite, dictSkillSprites);
		}

		if (!dict.ContainsKey(pathSkinDefault)) {
			Texture2D[] textures = Resources.LoadAll<Texture2D>(pathSkinDefault);
			for (int i = 0; i < textures.Length; i++) {
				dictSkinTexture.Add(textures[i].name, textures[i]);
			}
			// Default skin textures go to dictSkinTexture. This empty sprite map is added only so
			// that the ContainsKey check above skips the folder next time.
			dict.Add(pathSkinDefault, new Dictionary<string, Sprite>());
		}

		if (!dict.ContainsKey(pathSkinIcon)) {
			Sprite[] sprites = Resources.LoadAll<Sprite>(pathSkinIcon);
			Dictionary<string, Sprite> dictSkinIconSprites = new Dictionary<string, Sprite>();
			for (int i = 0; i < sprites.Length; i++) {
				dictSkinIconSprites.Add(sprites[i].name, sprites[i]);
			}
			dict.Add(pathSkinIcon, dictSkinIconSprites);
		}

		if (!dict.ContainsKey(pathMap)) {
			Sprite[] sprites = Resources.LoadAll<Sprite>(pathMap);
			Dictionary<string, Sprite> dictMapSprites = new Dictionary<string, Sprite>();
			for (int i = 0; i < sprites.Length; i++) {
				dictMapSprites.Add(sprites[i].name, sprites[i]);
			}
			dict.Add(pathMap, dictMapSprites);
		}

		if (!dict.ContainsKey(pathUI)) {
			Sprite[] sprites = Resources.LoadAll<Sprite>(pathUI);
			Dictionary<string, Sprite> dictUISprites = new Dictionary<string, Sprite>();
			for (int i = 0; i < sprites.Length; i++) {
				dictUISprites.Add(sprites[i].name, sprites[i]);
			}
			dict.Add(pathUI, dictUISprites);
		}

		if (!dict.ContainsKey(pathFlags)) {
			Sprite[] sprites = Resources.LoadAll<Sprite>(pathFlags);
			Dictionary<string, Sprite> dictFlagSprites = new Dictionary<string, Sprite>();
			for (int i = 0; i < sprites.Length; i++) {
				dictFlagSprites.Add(sprites[i].name, sprites[i]);
			}
			dict.Add(pathFlags, dictFlagSprites);
		}
	}

	/// <summary>
	/// A missing folder key means Awake never loaded that folder, and a missing name means the
	/// sprite is not in it; both cases log and return null.
	/// </summary>
	public static Sprite GetWeaponItemSprite(string name) {
		if (dict.ContainsKey(pathWeaponItemSprite)) {
			if (dict[pathWeaponItemSprite].ContainsKey(name)) {
				return dict[pathWeaponItemSprite][name];
			} else {
				Debug.LogError("Can't find item in weapon gun sprites by name = " + name);
				return null;
			}
		} else {
			Debug.LogError("Missing Resource WeaponItemSprite -> " + name);
			return null;
		}
	}

	public static Sprite GetSkillSprite(string name) {
		if (dict.ContainsKey(pathSkillSprite)) {
			if (dict[pathSkillSprite].ContainsKey(name)) {
				return dict[pathSkillSprite][name];
			} else {
				Debug.LogError("Can't find item in skill sprites by name = " + name);
				return null;
			}
		} else {
			Debug.LogError("Missing Resource SkillSprite -> " + name);
			return null;
		}
	}

	public static Sprite GetCharacterSprite(string name) {
		if (dict.ContainsKey(pathCharacterSprite)) {
			if (dict[pathCharacterSprite].ContainsKey(name)) {
				return dict[pathCharacterSprite][name];
			} else {
				Debug.LogError("Can't find character icon by name = " + name);
				return null;
			}
		} else {
			Debug.LogError("Missing Resource CharacterSprite -> " + name);
			return null;
		}
	}

	/// <summary>
	/// Unlike the other getters, this one checks no folder key, because textures from Awake and
	/// from the bundle land in one flat map.
	/// </summary>
	public static Texture2D GetSkinTexture(string name) {

		if (dictSkinTexture.ContainsKey(name)) {
			return dictSkinTexture[name];
		}
		else {
			Debug.LogError("Missing Resource Skin Texture -> " + name);
			return null;
		}
	}

	public static Sprite GetSkinIconSprite(string name) {
		if (dict.ContainsKey(pathSkinIcon)) {
			if (dict[pathSkinIcon].ContainsKey(name)) {
				return dict[pathSkinIcon][name];
			} else {
				Debug.LogError("Can't find skin icon by name = " + name);
				return null;
			}
		} else {
			Debug.LogError("Missing Resource SkinIconSprite -> " + name);
			return null;
		}
	}

	public static Sprite GetMapSprite(string name) {
		if (dict.ContainsKey(pathMap)) {
			if (dict[pathMap].ContainsKey(name)) {
				return dict[pathMap][name];
			} else {
				Debug.LogError("Can't find map by name = " + name);
				return null;
			}
		} else {
			Debug.LogError("Missing Resource MapSprite -> " + name);
			return null;
		}
	}

	public static Sprite GetUISprite(string name) {
		if (dict.ContainsKey(pathUI)) {
			if (dict[pathUI].ContainsKey(name)) {
				return dict[pathUI][name];
			} else {
				Debug.LogError("Can't find UI by name = " + name);
				return null;
			}
		} else {
			Debug.LogError("Missing Resource UISprite -> " + name);
			return null;
		}
	}

	public static Sprite GetFlagSprite(string name) {
		if (dict.ContainsKey(pathFlags)) {
			if (dict[pathFlags].ContainsKey(name)) {
				return dict[pathFlags][name];
			} else {
				Debug.LogError("Can't find Flags by name = " + name);
				return null;
			}
		} else {
			Debug.LogError("Missing Resource FlagSprite -> " + name);
			return null;
		}
	}

	/// <summary>
	/// This runs as a coroutine on this instance and waits for the loader's coroutine to finish
	/// before it checks success.
	/// </summary>
	public IEnumerator LoadSkinAssetBundle(DownloadOperation downloadOp, string _fileName) {
		// The flag starts true, and the load callback clears it if it receives a null asset.
		downloadOp.success = true;

		yield return StartCoroutine(ManualSingletonMono<OverloadAssetBundle>.Instance.LoadAssetBundleAsync(downloadOp, assetSkinBundle, _fileName, (assetObj) =>
			{
				if (assetObj != null) {
					string skinName = assetObj.name;
					if (!dictSkinTexture.ContainsKey(skinName)) {
						// Names already present are skipped, so a texture loaded in Awake keeps
						// priority over a bundle texture with the same name; the as cast stores
						// null when the asset is not a Texture2D.
						dictSkinTexture.Add(skinName, assetObj.assetFile as Texture2D);
					}
				} else {
					downloadOp.success = false;
				}
			}));

		// isDone is set on both paths so that a caller polling it stops waiting; skinBundleLoaded
		// is set only when no null asset was reported.
		if (!downloadOp.success) {
			downloadOp.isDone = true;
			yield break;
		}

		downloadOp.isDone = true;
		skinBundleLoaded = true;
	}

	/// <summary>
	/// This follows the same flow as LoadSkinAssetBundle, but success is not set to true here, so
	/// it starts from whatever value the caller gave it.
	/// </summary>
	public IEnumerator LoadNewsPopupAssetBundle(DownloadOperation downloadOp, string _fileName) {

		yield return StartCoroutine(ManualSingletonMono<OverloadAssetBundle>.Instance.LoadAssetBundleAsync(downloadOp, assetNewsPopupBundle, _fileName, (assetObj) =>
			{
				if (assetObj != null) {
					string popupName = assetObj.name;
					if (!dictNewsPopupTexture.ContainsKey(popupName)) {
						dictNewsPopupTexture.Add(popupName, assetObj.assetFile as Texture2D);
					}
				} else {
					downloadOp.success = false;
				}
			}));

		if (!downloadOp.success) {
			downloadOp.isDone = true;
			yield break;
		}

		downloadOp.isDone = true;
		newsPopupBundleLoaded = true;
	}
}
