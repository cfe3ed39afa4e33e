/*
 * Loads the game's static tables from XML text assets under Resources/Doc/Data and keeps them in
 * memory for read access. Each LoadXxxData method clears its own collection, parses one file, and
 * loads any prefabs, sprites, audio clips or display strings the entries need, so calling a loader
 * again rebuilds that table from scratch. Some tables look up others by name at load time, which
 * fixes a call order: weapons before skills, and skills before units, hero skills and unit skills.
 * A missing file is logged only when GameManager.DEBUG is set. A missing required attribute or
 * malformed number throws partway through and leaves that table partly filled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Numerics;

/// <summary>
/// Holds one collection per table: lists keep file order, while dictionaries give lookup by name or
/// id.
/// </summary>
public class DataManager : Singleton<DataManager>
{

	/// <summary>
	/// Set through SetDataDirectory. Loaders only combine it into the path shown in their "can not
	/// open file" messages, because the XML itself always comes from Resources. Path.Combine throws
	/// on null, so it must be set before the weapon, skill, parts, unit, hero skill, unit skill and
	/// slot loaders run.
	/// </summary>
	private string _dataDirectory;	// data 저장 폴더
	
	/// <summary>
	/// Effect entries in file order. Effect.Data is a value type (it is used as a nullable), so
	/// every lookup hands back a copy.
	/// </summary>
	private List<GameData.Effect.Data> _effectList = new List<GameData.Effect.Data>(); //effect data
	/// <summary>
	/// Weapons keyed by name; the first entry with a given name wins. Weapon.Data is also a value
	/// type, so callers get copies.
	/// </summary>
	private Dictionary<string, GameData.Weapon.Data> _weaponDic = new Dictionary<string, GameData.Weapon.Data>(); //weapon data
	/// <summary>
	/// Skills keyed by name. Other loaders resolve skill names against this table, so it must be
	/// filled before they run.
	/// </summary>
	private Dictionary<string, GameData.Skill.Data> _skillDic = new Dictionary<string, GameData.Skill.Data>(); //skill data
	/// <summary>
	/// Weapon-type parts. This list and the head, hand and amulet lists are sorted by
	/// GameData.Parts.Sort after loading, and that order drives the chained _sellCost values.
	/// </summary>
	private List<GameData.Parts.Data> _weaponList = new List<GameData.Parts.Data>(); //weapon type
	private List<GameData.Parts.Data> _headList = new List<GameData.Parts.Data>(); //head part type
	private List<GameData.Parts.Data> _handList = new List<GameData.Parts.Data>(); //hand part type
    private List<GameData.Parts.Data> _amuletList = new List<GameData.Parts.Data>(); //amulet part type
    /// <summary>
    /// Every loaded part by name, whatever its type, including types that go into none of the four
    /// typed lists.
    /// </summary>
    private Dictionary<string, GameData.Parts.Data> _partsDic = new Dictionary<string, GameData.Parts.Data>(); //all parts
    /// <summary>
    /// Units by name. The first occurrence wins, and a unit is kept even when its prefab could not
    /// be loaded.
    /// </summary>
    private Dictionary<string, GameData.Unit.Data> _unitDic = new Dictionary<string, GameData.Unit.Data>(); //unit data
    private List<GameData.Artifact.Data> _artifactList = new List<GameData.Artifact.Data>(); //artifact data
    
	/// <summary>
	/// Hero skills in file order, including entries whose skill name did not resolve (their
	/// _skillData is null).
	/// </summary>
	private List<GameData.HeroSkill.Data> _heroSkillList = new List<GameData.HeroSkill.Data>(); //hero skill data
    /// <summary>
    /// Unit skill entries keyed by the name of their resolved skill. Entries whose skill is unknown
    /// are never added.
    /// </summary>
    private Dictionary<string, GameData.UnitSkill.Data> _unitSkillDic = new Dictionary<string, GameData.UnitSkill.Data>(); //unit skill data
    /// <summary>
    /// Slot data keyed by the numeric id attribute of each slot element.
    /// </summary>
    private Dictionary<int, GameData.UnitSlot.Data> _slotDic = new Dictionary<int, GameData.UnitSlot.Data>(); //unit skill slot data

    private List<GameData.Shop.Data> _shopList = new List<GameData.Shop.Data>(); //shop
    private List<GameData.Afforest.Data> _afforestList = new List<GameData.Afforest.Data>(); //afforest
    private List<GameData.Achievement.Data> _achievementList = new List<GameData.Achievement.Data>(); //achievement

    /// <summary>
    /// Advertisement entries whose _rate values act as weights in CheckAdvertismentRate.
    /// </summary>
    private List<GameData.Advertisement.Data> _advertisementList = new List<GameData.Advertisement.Data>(); //advertisement
	/// <summary>
	/// Sound entries keyed by name. A clip that failed to load is still stored, with a null _clip.
	/// </summary>
	private Dictionary<string, GameData.GameSound.Data> _soundDic = new Dictionary<string, GameData.GameSound.Data>(); //sound
	// Use this for initialization
	void Awake()
	{
		// Keeps this object, and so every loaded table, alive across scene loads.
		DontDestroyOnLoad ( gameObject);
	}

	public void SetDataDirectory(string dir)
	{
		_dataDirectory = dir;
	}

	/// <summary>
	/// Builds a new array on each call. Because the elements are structs, changing them does not
	/// touch the stored list.
	/// </summary>
	public GameData.Effect.Data[] GetEffectArry()
	{
		return _effectList.ToArray();
	}

	/// <summary>
	/// Linear scan by exact, case-sensitive name. Returns a copy of the first match, or null when
	/// nothing matches or the list is empty.
	/// </summary>
	public GameData.Effect.Data? GetEffectData(string name)
	{
		for (int i = 0; i < _effectList.Count ; i++)
		{
			if (_effectList[i]._name.Equals(name))
				return _effectList[i];
		}
		return null;
	}

	/// <summary>
	/// Because the loader refuses to store an effect without a prefab, null here in practice means
	/// the name is unknown.
	/// </summary>
	public GameObject GetEffectPrefab(string name)
	{
		GameData.Effect.Data? effect = GetEffectData(name);
		if (effect != null)
		{
			return ((GameData.Effect.Data)effect)._prefab;
		}
		return null;
	}
	/// <summary>
	/// Only effect children of effect_list that carry name, path and count are loaded; others are
	/// skipped silently. Loop, type, target and time are optional and keep whatever Release set
	/// when they are absent.
	/// </summary>
	public void LoadEffectData()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/effect");
		// Cleared before the file check, so a missing file leaves the table empty rather than
		// holding old entries.
		_effectList.Clear();
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			// Without an effect_list root, rootNode is null and the loop below throws.
			XmlNode rootNode = document.SelectSingleNode("effect_list");
			XmlNode attributeName = null;
			XmlNode attributePath = null;
			XmlNode attributeCount = null;
			XmlNode attributeType = null;
			XmlNode attributeTarget = null;
			XmlNode attributeTime = null;
			XmlNode attributeLoop = null;
			
			foreach(XmlNode childNode in rootNode.ChildNodes)
			{
				if (childNode != null && childNode.Name.Equals("effect"))
				{
					attributeName = childNode.Attributes.GetNamedItem("name");
					if (attributeName != null)
					{
						attributePath = childNode.Attributes.GetNamedItem("path");
						if (attributePath != null)
						{
							attributeCount = childNode.Attributes.GetNamedItem("count");
							if (attributeCount != null)
							{
								GameData.Effect.Data effect = new GameData.Effect.Data();
								// Release runs on the fresh struct before any field is assigned,
								// so every field the attributes below do not set keeps the value
								// Release gives it.
								effect.Release();
								effect._name = attributeName.Value;
								// Path and name are joined with no separator: path "Fx/" and name
								// "spark" load "Fx/spark". The path attribute must therefore carry
								// its own trailing slash.
								effect._prefab = Resources.Load(attributePath.Value+attributeName.Value) as GameObject;
								// Convert.ToInt32 throws on text that is not a whole number, which
								// aborts the rest of the load.
								effect._count = System.Convert.ToInt32(attributeCount.Value);

								attributeLoop = childNode.Attributes.GetNamedItem("loop");
								if (attributeLoop != null)
								{
									// Convert.ToBoolean accepts only "true" or "false", in any
									// letter case.
									effect._loop = System.Convert.ToBoolean(attributeLoop.Value);
								}
								
								attributeType = childNode.Attributes.GetNamedItem("type");
								if (attributeType != null)
								{
									effect._type = GameData.Effect.Convert.ToType(attributeType.Value);
								}
								
								attributeTarget = childNode.Attributes.GetNamedItem("target");
								if (attributeTarget != null)
								{
									effect._target = GameData.Effect.Convert.ToTarget(attributeTarget.Value);
								}
								
								attributeTime = childNode.Attributes.GetNamedItem("time");
								if (attributeTime != null)
								{
									// Invariant culture makes "0.5" parse the same on devices
									// whose locale uses a comma as the decimal separator.
									effect._time = float.Parse(attributeTime.Value, System.Globalization.CultureInfo.InvariantCulture);
								}
								// The exception leaves the effects parsed so far in the list and
								// skips every entry after this one.
								if (effect._prefab == null)
								{
									throw new System.Exception("can not found prefab(at " + attributePath.Value+attributeName.Value +")");
								}
								_effectList.Add(effect);
							}
						}
					}
				}
			}
		}
		else
		{ 
			// Reported only when GameManager.DEBUG is set; otherwise a missing file is silent.
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + "effect.xml");
		}
	}
	/// <summary>
	/// Copies the dictionary values into a fresh array. The order is the dictionary's enumeration
	/// order, which is not guaranteed to be file order.
	/// </summary>
	public GameData.Weapon.Data[] GetWeaponArray()
	{
		GameData.Weapon.Data[] weaponArray = new GameData.Weapon.Data[_weaponDic.Count];
		_weaponDic.Values.CopyTo(weaponArray, 0);
		return weaponArray;
	}
	/// <summary>
	/// Returns a copy of the stored weapon, or null with a debug log for an unknown name.
	/// </summary>
	public GameData.Weapon.Data? GetWeaponData(string name)
	{
		if (_weaponDic.ContainsKey (name)) {
			return _weaponDic [name];
		} else 
		{
			if (GameManager.DEBUG)
				Debug.Log ("Weapon cannot found : " + name);
		}
		return null;
	}
	/// <summary>
	/// Rebuilds _weaponDic from weapon elements under weapon_list. Name, type, start_sound,
	/// end_sound and speed are all required: a missing one makes GetNamedItem return null, and
	/// reading its Value throws.
	/// </summary>
	public void LoadWeaponData()
	{
		// Built only for the failure message below.
		string filePath = Path.Combine(_dataDirectory, "weapon");
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/weapon");
		_weaponDic.Clear();
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);

			XmlNode rootNode = document.SelectSingleNode("weapon_list");
			XmlNodeList nodeList = rootNode.ChildNodes;
			GameData.Weapon.Data weapon;
			XmlNode childNode = null;
			for (int i = 0 ; i < nodeList.Count ; i++)
			{
				childNode = nodeList[i];
				if (childNode != null && childNode.Name.Equals("weapon"))
				{
					weapon = new GameData.Weapon.Data();
					weapon.Release ();
					weapon._name = childNode.Attributes.GetNamedItem("name").Value;
					weapon._type = GameData.Weapon.Convert.ToType(childNode.Attributes.GetNamedItem("type").Value);
					weapon._startSound = childNode.Attributes.GetNamedItem("start_sound").Value;
					weapon._endSound = childNode.Attributes.GetNamedItem("end_sound").Value;
					weapon._speed = float.Parse(childNode.Attributes.GetNamedItem("speed").Value, System.Globalization.CultureInfo.InvariantCulture);
					XmlNodeList childList = childNode.ChildNodes;
                    // Each effect child goes into one of four lists according to its type
                    // attribute, in file order. A type other than bullet, end, start or damage is
                    // ignored, and a child with no type attribute throws.
                    foreach(XmlNode element in childList)
					{
						if (element.Name.Equals ("effect"))
                        {
                            string effectType = element.Attributes.GetNamedItem("type").Value;
                            if(effectType.Equals("bullet"))
                                weapon._bulletEffect.Add (element.Attributes.GetNamedItem("name").Value);
                            else if(effectType.Equals("end"))
                                weapon._endEffect.Add(element.Attributes.GetNamedItem("name").Value);
                            else if(effectType.Equals("start"))
                                weapon._startEffect.Add(element.Attributes.GetNamedItem("name").Value);
                            else if(effectType.Equals("damage"))
                                weapon._damageEffect.Add(element.Attributes.GetNamedItem("name").Value);
                        }
					}
					// A later duplicate is fully parsed and then dropped, so the first weapon with
					// a name is the one kept.
					if (!_weaponDic.ContainsKey(weapon._name))
					{
						_weaponDic.Add(weapon._name, weapon);
					}
					else
					{
						if (GameManager.DEBUG)
							Debug.Log ("Already added weapon : " + weapon._name);
					}
				}
			}
		}
		else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + filePath );
		}
	}
	
	/// <summary>
	/// Exact-key lookup returning a copy, or null with no log.
	/// </summary>
	public GameData.Skill.Data? GetSkillData(string name)
	{
		if (_skillDic.ContainsKey(name))
			return _skillDic[name];
		return null;
	}
	/// <summary>
	/// Rebuilds _skillDic from skill elements under skill_list. Unlike most loaders, it tolerates a
	/// missing root element and leaves the table empty.
	/// </summary>
	public void LoadSkillData()
	{
		string filePath = Path.Combine(_dataDirectory, "skill");
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/skill");
		_skillDic.Clear();
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("skill_list");
			if (rootNode != null)
			{
				XmlNodeList nodeList = rootNode.ChildNodes;
                GameData.Skill.Data skill;
                foreach (XmlNode childNode in nodeList)
				{
					if (childNode.Name.Equals("skill"))
					{
						skill = new GameData.Skill.Data();
						skill._name = childNode.Attributes.GetNamedItem("name").Value;
						// For a duplicate name the first entry is kept; the duplicate is skipped
						// before any of its assets are loaded.
						if (_skillDic.ContainsKey(skill._name))
						{
							if (GameManager.DEBUG)
								Debug.Log(skill._name + " skill data error");
							continue;
						} else
						{
							skill._viewName = StringManager.Instance.GetString(skill._name);
							// Resources.Load returns null for a missing sprite, so an absent icon
							// or slot icon leaves that field null without an error.
							skill._icon = Resources.Load<Sprite>("Icon/Skill/" + skill._name);
							skill._slotIcon = Resources.Load<Sprite>("Interface/skill_slot_" + skill._name);
							// Display name falls back to the key. For example, name "fire" with an
							// empty string from StringManager shows as "fire".
							if (skill._viewName.Length == 0)
								skill._viewName = skill._name;
							
							// The type is derived from the skill's name, not from an attribute.
							skill._type = GameData.Skill.Convert.ToType(skill._name);
							
							// Looks the weapon up in _weaponDic as it stands now, so
							// LoadWeaponData must already have run. Otherwise _weapon ends up null
							// and a debug message is logged.
							XmlNode weapon = childNode.SelectSingleNode("weapon");
							if (weapon != null)
								skill._weapon = GetWeaponData(weapon.Attributes.GetNamedItem("name").Value);
							
							_skillDic.Add(skill._name, skill);
						}
					}
				}
			}
		}
		else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + filePath );
		}
	}

	/// <summary>
	/// Returns a new array built from the requested type's list, or an empty array for any other
	/// type. Parts.Data is a reference type (GetParts returns null for it), so the arrays share the
	/// stored objects, and edits to them are visible everywhere.
	/// </summary>
	public GameData.Parts.Data[] GetPartsList(GameData.Parts.Type type)
	{
		if (type == GameData.Parts.Type.Weapon)
		{
			return _weaponList.ToArray();
		} else if (type == GameData.Parts.Type.Head)
		{
			return _headList.ToArray();
		} else if (type == GameData.Parts.Type.Hand)
		{
			return _handList.ToArray();
        }
        else if (type == GameData.Parts.Type.Amulet)
        {
            return _amuletList.ToArray();
        }
        return new GameData.Parts.Data[0];
	}

	/// <summary>
	/// Scans the values. Each key is its part's _name, so the match is that key's entry, or null
	/// when none exists.
	/// </summary>
	public GameData.Parts.Data GetParts(string name)
	{
		foreach(KeyValuePair<string, GameData.Parts.Data> pair in _partsDic)
		{
			if (pair.Value._name == name)
				return pair.Value;
		}
		return null;
	}

    /// <summary>
    /// 파츠 로드
    /// </summary>
	public void LoadPartsData()
	{
		// All five collections are cleared together so the typed lists and _partsDic stay in step.
		_partsDic.Clear();
        _weaponList.Clear();
		_headList.Clear();
		_handList.Clear();
        _amuletList.Clear();

        string filePath = Path.Combine(_dataDirectory, "parts");
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/parts");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("parts_list");
			XmlNodeList nodeList = rootNode.ChildNodes;
            GameData.Attribute.Data attribute;
            foreach (XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("parts"))
				{
					GameData.Parts.Data parts = new GameData.Parts.Data();
					// Index, name, type_index, type, cost, player_level, player_reborn,
					// minion_level, minion_reborn, boss_kill and afforest_tab are all required.
					// Animation is the only optional attribute.
					parts._id = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("index").Value);
					parts._name = childNode.Attributes.GetNamedItem("name").Value;
					parts._viewName = StringManager.Instance.GetString(parts._name);
					if (childNode.Attributes.GetNamedItem("animation") != null)
						parts._animationName = childNode.Attributes.GetNamedItem("animation").Value;
					parts._icon = Resources.Load<Sprite>("Icon/Parts/" + parts._name);
					parts._typeIndex = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("type_index").Value);
					parts._type = GameData.Parts.Convert.ToType(childNode.Attributes.GetNamedItem("type").Value);

					// Every part is priced in the Iap money type, whatever the file says.
					parts._costType = GameData.Money.Type.Iap;
					parts._cost = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("cost").Value);
					parts._playerLevel = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("player_level").Value);
					parts._playerReborn = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("player_reborn").Value);
					
					parts._minionLevel = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("minion_level").Value);
					parts._minionReborn = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("minion_reborn").Value);
					parts._bossKill = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("boss_kill").Value);
					parts._afforestTab = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("afforest_tab").Value);

					// Prefabs depend on type. Weapon and head parts get one prefab under
					// ObjectType.Null, hand parts get a right and left pair, and amulets or any
					// other type get none.
					if (parts._type == GameData.Parts.Type.Weapon)
					{
						//weapon part
						GameObject gameObjectData = Resources.Load("Objects/Prefabs/Parts/Weapon/" +parts._name) as GameObject;
						if (gameObjectData != null)
							parts._gameObjectDic.Add(GameData.Parts.ObjectType.Null, gameObjectData);
						else
						{
							if (GameManager.DEBUG)
								Debug.LogError("can not found prats prefab : " + parts._name);
						}
					} else if (parts._type == GameData.Parts.Type.Head)
					{
						//head part
						GameObject gameObjectData = Resources.Load("Objects/Prefabs/Parts/Head/" +parts._name) as GameObject;
						if (gameObjectData != null)
							parts._gameObjectDic.Add(GameData.Parts.ObjectType.Null, gameObjectData);
						else
						{
							if (GameManager.DEBUG)
								Debug.LogError("can not found prats prefab : " + parts._name);
						}
					} else if (parts._type == GameData.Parts.Type.Hand)
					{
						//hand part
						GameObject rightGameObjectData = Resources.Load("Objects/Prefabs/Parts/Hand/" +parts._name + "_r") as GameObject;
						if (rightGameObjectData != null)
							parts._gameObjectDic.Add(GameData.Parts.ObjectType.Right, rightGameObjectData);
						else
						{
							if (GameManager.DEBUG)
								Debug.LogError("can not found prats prefab : " + parts._name);
						}

						GameObject leftGameObjectData = Resources.Load("Objects/Prefabs/Parts/Hand/" +parts._name + "_l") as GameObject;
						if (leftGameObjectData != null)
							parts._gameObjectDic.Add(GameData.Parts.ObjectType.Left, leftGameObjectData);
						else
						{
							if (GameManager.DEBUG)
								Debug.LogError("can not found prats prefab : " + parts._name);
						}
					}
					
					// Parts read their single attribute value from "val", whereas artifacts read
					// "value" and skills read "default_value".
					XmlNode attribueNode = childNode.SelectSingleNode("attribute");
					if (attribueNode != null)
					{
						attribute = new GameData.Attribute.Data();
						attribute._type = GameData.Attribute.Convert.ToType(attribueNode.Attributes.GetNamedItem("type").Value);
						attribute._value = System.Convert.ToInt32(attribueNode.Attributes.GetNamedItem("val").Value);
						parts._attribute = attribute;
					}


					// A part whose type is none of the four is kept only in _partsDic.
					if (parts._type == GameData.Parts.Type.Weapon)
					{
						_weaponList.Add(parts);
					} else if (parts._type == GameData.Parts.Type.Head)
					{
						_headList.Add(parts);
					} else if (parts._type == GameData.Parts.Type.Hand)
					{
						_handList.Add(parts);
                    } else if (parts._type == GameData.Parts.Type.Amulet)
                    {
                        _amuletList.Add(parts);
                    } 
					// Dictionary.Add throws on a duplicate name. By that point the part is already
					// in its typed list, so the two collections disagree and the load stops.
					_partsDic.Add(parts._name, parts);
				}
			}
			// Sorting must happen before the sell-cost pass, because each cost is built from the
			// previous element in sorted order.
			_weaponList.Sort(new GameData.Parts.Sort());
			_headList.Sort(new GameData.Parts.Sort());
			_handList.Sort(new GameData.Parts.Sort());
            _amuletList.Sort(new GameData.Parts.Sort());
            
            // Each part's _sellCost is its predecessor's _sellCost multiplied by its own
            // _typeIndex. Element 0 keeps whatever _sellCost the Data constructor gave it. For
            // example, if the first part holds 5 and the next two have type_index 2 and 3, they
            // get 10 and 30. A type_index of 0 zeroes that part and every part after it.
            for (int i  =1 ; i < _weaponList.Count;i++)
			{
				_weaponList[i]._sellCost = _weaponList[i - 1]._sellCost * _weaponList[i]._typeIndex;
			}

			for (int i  =1 ; i < _headList.Count;i++)
			{
				_headList[i]._sellCost = _headList[i - 1]._sellCost * _headList[i]._typeIndex;
			}

			for (int i = 1 ; i < _handList.Count; i++)
			{
				_handList[i]._sellCost = _handList[i - 1]._sellCost * _handList[i]._typeIndex;
			}

            for (int i = 1; i < _amuletList.Count; i++)
            {
                _amuletList[i]._sellCost = _amuletList[i - 1]._sellCost * _amuletList[i]._typeIndex;
            }

        }
        else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + filePath );
		}
	}

	/// <summary>
	/// Returns the stored unit object itself, or null with a debug log.
	/// </summary>
	public GameData.Unit.Data GetUnitData(string name)
	{
		if (_unitDic.ContainsKey(name))
		{
			return _unitDic[name];
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("cannnot find unit data " + name);
		}
		return null;
	}
	/// <summary>
	/// Collects units of one type into a new array in dictionary enumeration order, or an empty
	/// array if none match.
	/// </summary>
	public GameData.Unit.Data[] GetUnitArray(GameData.Unit.Type type)
	{
		List<GameData.Unit.Data> list = new List<GameData.Unit.Data>();
		foreach(KeyValuePair<string, GameData.Unit.Data> pair in _unitDic)
		{
			if (pair.Value != null && pair.Value._type == type)
			{
				list.Add(pair.Value);
			}
		}
		return list.ToArray();
	}
	/// <summary>
	/// Rebuilds _unitDic from unit elements under unit_table. The default_skill is resolved through
	/// GetSkillData at this point, so skills must be loaded first; an unknown skill name stores
	/// null.
	/// </summary>
	public void LoadUnitData()
	{
		_unitDic.Clear();
		string filePath = Path.Combine(_dataDirectory, "unit");
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/unit");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("unit_table");
			XmlNodeList nodeList = rootNode.ChildNodes;

			foreach(XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("unit"))
				{
					GameData.Unit.Data data = new GameData.Unit.Data();
					data._id= System.Convert.ToInt32(childNode.Attributes.GetNamedItem("id").Value);
					data._name = childNode.Attributes.GetNamedItem("name").Value;
					data._viewName = StringManager.Instance.GetString(data._name);
					data._defaultSkill = GetSkillData(childNode.Attributes.GetNamedItem("default_skill").Value);
					data._type = GameData.Unit.Convert.ToType(childNode.Attributes.GetNamedItem("type").Value);
					data._icon = Resources.Load<Sprite>("Icon/Unit/" + data._name);
					// For a duplicate unit name the first entry is kept. The later entry's skill
					// and icon have already been resolved and are then discarded.
					if (_unitDic.ContainsKey(data._name))
					{
						if (GameManager.DEBUG)
							Debug.Log("Same unit " + data._name);
					}
                    else
					{
						// The prefab folder follows the unit type. Player heroes and Minion units
						// each have their own folder, the three enemy kinds share one folder, and
						// Auto units load from the effect prefabs. Any other type gets no prefab
						// from this step.
						if (data._type == GameData.Unit.Type.Player)
						{
							data._gameObject = Resources.Load("Objects/Prefabs/Player/Hero/" + data._name) as GameObject;
						} else if (data._type == GameData.Unit.Type.Minion)
						{
							data._gameObject = Resources.Load("Objects/Prefabs/Player/Units/" + data._name) as GameObject;
						} else if(data._type == GameData.Unit.Type.Enemy
                            || data._type == GameData.Unit.Type.EnemyBoss
                            || data._type == GameData.Unit.Type.Special)
						{
							data._gameObject = Resources.Load("Objects/Prefabs/Enemy/" + data._name) as GameObject;
						} else if (data._type == GameData.Unit.Type.Auto)
						{
							data._gameObject = Resources.Load("Effect/Prefabs/" + data._name) as GameObject;
						}
						// A missing prefab is reported only in debug mode, and the unit is still
						// added with a null _gameObject.
						if (data._gameObject == null && GameManager.DEBUG)
						{
							Debug.LogError("can not found unit prefab : " + data._name);
						}
						_unitDic.Add(data._name, data);
					}
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + filePath );
		}
	}
	
	public GameData.Artifact.Data[] GetArtifactArray()
	{
		return _artifactList.ToArray();
	}
	
	/// <summary>
	/// Linear scan in file order. Duplicates stay in the list, so the first artifact with the name
	/// wins.
	/// </summary>
	public GameData.Artifact.Data GetArtifactData(string name)
	{
		for(int i = 0 ; i < _artifactList.Count; i++)
		{
			if (_artifactList[i] != null && _artifactList[i]._name == name)
				return _artifactList[i];
		}
		return null;	
	}

	/// <summary>
	/// Rebuilds _artifactList from artifact elements under artifact_list. Each one must have an
	/// attribute_list child, or the foreach below throws on a null node.
	/// </summary>
	public void LoadArtifactData()
	{
		_artifactList.Clear();
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/artifact");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("artifact_list");
			XmlNode childNode = null;
			for(int i = 0 ; i < rootNode.ChildNodes.Count; i++)
			{
				childNode = rootNode.ChildNodes[i];
				if (childNode != null && childNode.Name.Equals("artifact"))
				{
					GameData.Artifact.Data artifact = new GameData.Artifact.Data();
					artifact._id = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("index").Value);
					artifact._name = childNode.Attributes.GetNamedItem("name").Value;
					artifact._viewName = StringManager.Instance.GetString(artifact._name);
					// Artifact icons share the Icon/Parts folder with part icons.
					artifact._icon = Resources.Load<Sprite>("Icon/Parts/" + artifact._name);
					GameData.Attribute.Data attribute;
					XmlNode attributeListNode = childNode.SelectSingleNode("attribute_list");
					// Each attribute child needs type, value and increase_value; children with
					// other names are skipped.
					foreach(XmlNode element in attributeListNode.ChildNodes)
					{
						if (element.Name.Equals("attribute"))
						{
							attribute = new GameData.Attribute.Data();
							attribute._type = GameData.Attribute.Convert.ToType(element.Attributes.GetNamedItem("type").Value);
							attribute._value = System.Convert.ToInt32(element.Attributes.GetNamedItem("value").Value);
							attribute._increase = System.Convert.ToInt32(element.Attributes.GetNamedItem("increase_value").Value);
							artifact._attributeList.Add(attribute);
						}
					}
					_artifactList.Add(artifact);
				}
			}
		}
		else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : Doc/Data/artifact");
		}
	}

	// skill
	public List<GameData.HeroSkill.Data> GetHeroSkillList()
	{
		// Hands out the live list. A caller that adds or removes entries changes what every later
		// lookup sees.
		return _heroSkillList;
	}

	/// <summary>
	/// Matches by the resolved skill's name and skips entries whose skill did not resolve; the
	/// first match wins.
	/// </summary>
	public GameData.HeroSkill.Data GetHeroSkill(string name)
	{
		foreach(GameData.HeroSkill.Data data in _heroSkillList)
		{
			if (data._skillData != null && ((GameData.Skill.Data)data._skillData)._name == name)
				return data;
		}
		return null;
	}
	/// <summary>
	/// Rebuilds _heroSkillList from skill elements in the hero_skill file. Skills must be loaded
	/// first; an unknown name still adds an entry, with null _skillData.
	/// </summary>
	public void LoadHeroSkillData()
	{
		_heroSkillList.Clear();
		string filePath = Path.Combine(_dataDirectory, "hero_skill");
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/hero_skill");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("skill_list");
			XmlNode childNode = null;
			GameData.Attribute.Data attribute;
			for (int i = 0 ; i < rootNode.ChildNodes.Count; i++)
			{
				childNode = rootNode.ChildNodes[i];
				if (childNode != null && childNode.Name.Equals("skill"))
				{
					GameData.HeroSkill.Data ability = new GameData.HeroSkill.Data();
					ability._skillData = GetSkillData(childNode.Attributes.GetNamedItem("name").Value);
					
					// Only the exact lower-case "active" marks an active skill and requires the
					// six timing attributes. Any other type value makes the skill passive and
					// leaves those fields at their defaults.
					if (childNode.Attributes.GetNamedItem("type").Value.Equals("active"))
					{
						ability._active = true;
						ability._unlockLevel = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("unlock_level").Value);
						ability._nextLevel = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("next_level").Value);
						ability._timeType = GameData.HeroSkill.Convert.ToTimeType(childNode.Attributes.GetNamedItem("time_type").Value);
						ability._activeTime = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("time").Value);
						ability._increaseActiveTime = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("add_time").Value);
						ability._coolTime = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("cool_time").Value);
					} else
					{
						ability._active = false;
					}
					// The optional attribute child supplies a starting value and a per-step
					// increase.
					XmlNode attributeNode = childNode.SelectSingleNode("attribute");
					if (attributeNode != null)
					{
						 attribute = new GameData.Attribute.Data();
						attribute._type = GameData.Attribute.Convert.ToType(attributeNode.Attributes.GetNamedItem("type").Value);
						attribute._value = System.Convert.ToInt32(attributeNode.Attributes.GetNamedItem("default_value").Value);
						attribute._increase = System.Convert.ToInt32(attributeNode.Attributes.GetNamedItem("increase_value").Value);
						ability._attribute = attribute;
					}
					_heroSkillList.Add(ability);
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + filePath );
		}
	}
	public GameData.UnitSkill.Data GetUnitSkillData(string name)
	{
		if (_unitSkillDic.ContainsKey(name)) {
			return _unitSkillDic[name];
		} 
		return null;
	}

	/// <summary>
	/// Rebuilds _unitSkillDic. Skills must be loaded first, because entries whose name is not in
	/// _skillDic are skipped without any message.
	/// </summary>
	public void LoadUnitSkillData()
	{
		_unitSkillDic.Clear();
		string filePath = Path.Combine(_dataDirectory, "unit_skill");
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/unit_skill");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("skill_list");
			XmlNode childNode = null;
			GameData.Attribute.Data attribute;
			for (int i = 0 ; i < rootNode.ChildNodes.Count; i++)
			{
				childNode = rootNode.ChildNodes[i];
				if (childNode != null && childNode.Name.Equals("skill"))
				{
					GameData.UnitSkill.Data ability = new GameData.UnitSkill.Data();
					ability._skillData = GetSkillData(childNode.Attributes.GetNamedItem("name").Value);
					
					if (ability._skillData != null)
					{
                        XmlNode attributeNode = childNode.SelectSingleNode("attribute");
                        
                        if (attributeNode != null)
						{
							attribute = new GameData.Attribute.Data();
							attribute._type = GameData.Attribute.Convert.ToType(attributeNode.Attributes.GetNamedItem("type").Value);
							attribute._value = System.Convert.ToInt32(attributeNode.Attributes.GetNamedItem("default_value").Value);
							attribute._increase = System.Convert.ToInt32(attributeNode.Attributes.GetNamedItem("increase_value").Value);
							ability._attribute = attribute;
                        }
                        
                        // Add throws if two entries resolve to the same skill name.
                        _unitSkillDic.Add(((GameData.Skill.Data)ability._skillData)._name, ability);
					}
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + filePath );
		}
	}

	/// <summary>
	/// Returns null for an id with no slot.
	/// </summary>
	public GameData.UnitSlot.Data GetUnitSlotData(int slot)
	{
		if (_slotDic.ContainsKey(slot)) {
			return _slotDic[slot];
		} 
		return null;
	}

	/// <summary>
	/// Parses a three-level tree: each slot holds detail entries (id, level, unit name), and each
	/// detail holds skill entries (level, name). Names are stored as text and are not checked
	/// against the unit or skill tables.
	/// </summary>
	public void LoadSlotData()
	{
		_slotDic.Clear();
		string filePath = Path.Combine(_dataDirectory, "slot");
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/slot");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("slot_list");
			XmlNodeList nodeList = rootNode.ChildNodes;

			foreach(XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("slot"))
				{
					GameData.UnitSlot.Data data = new GameData.UnitSlot.Data();
					data._id = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("id").Value);

					XmlNodeList detailNodeList = childNode.ChildNodes;
					foreach(XmlNode element in detailNodeList)
					{
						if (element.Name.Equals("detail"))
						{
							GameData.UnitSlot.Data.Detail detail = new GameData.UnitSlot.Data.Detail();
							detail._id = System.Convert.ToInt32(element.Attributes.GetNamedItem("id").Value);
                            detail._level = System.Convert.ToInt32(element.Attributes.GetNamedItem("level").Value);
							detail._unitName = element.Attributes.GetNamedItem("name").Value;

							XmlNodeList skillNodeList = element.ChildNodes;
							foreach(XmlNode skillNode in skillNodeList)
							{
								if (skillNode.Name.Equals("skill"))
								{
									GameData.UnitSlot.Data.Detail.Skill skill = new GameData.UnitSlot.Data.Detail.Skill();
									skill._level = System.Convert.ToInt32(skillNode.Attributes.GetNamedItem("level").Value);
									skill._name = skillNode.Attributes.GetNamedItem("name").Value;
									detail._skillList.Add(skill);
								}
							}
							data._detailList.Add(detail);
						}
					}
					// Add throws on a repeated slot id, so ids must be unique within the file.
					_slotDic.Add(data._id, data);
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + filePath );
		}
	}

	public GameData.Shop.Data[] GetShopArray()
	{
		return _shopList.ToArray();
	}

	/// <summary>
	/// Rebuilds _shopList in file order. Every shop element needs index, type, sell_type, value,
	/// cost, apple, google and icon.
	/// </summary>
	public void LoadShopData()
	{
		_shopList.Clear();
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/shop");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("shop_list");
			XmlNodeList nodeList = rootNode.ChildNodes;

			foreach(XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("shop"))
				{
					GameData.Shop.Data data = new GameData.Shop.Data();
					data._index = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("index").Value);
					data._type = GameData.Shop.Convert.ToType(childNode.Attributes.GetNamedItem("type").Value);
					data._sellType = GameData.Shop.Convert.ToSellType(childNode.Attributes.GetNamedItem("sell_type").Value);
					data._value = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("value").Value);
					data._cost = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("cost").Value);
					data._apple = childNode.Attributes.GetNamedItem("apple").Value;
					data._google = childNode.Attributes.GetNamedItem("google").Value;
					string icon = childNode.Attributes.GetNamedItem("icon").Value;
					// The icon attribute names a sprite under Icon/Shop and is independent of the
					// other fields.
					data._icon = Resources.Load<Sprite>("Icon/Shop/" + icon);
					_shopList.Add(data);
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + "Doc/Data/shop");
		}
	}

	public GameData.Afforest.Data[] GetAfforestArray()
	{
		return _afforestList.ToArray();
	}

	/// <summary>
	/// Returns the first event whose _type matches, or null.
	/// </summary>
	public GameData.Afforest.Data GetAfforestData(GameData.Afforest.Type type)
	{
		GameData.Afforest.Data afforest = null;
		for(int i = 0 ; i < _afforestList.Count; i++)
		{
			afforest = _afforestList[i];
			if (afforest != null && afforest._type == type)
				return afforest;
		}
		return null;
	}

	/// <summary>
	/// The root is afforest and entries are event elements. The type attribute is stored as _name
	/// and also converted into _type.
	/// </summary>
	public void LoadAfforestData()
	{
		_afforestList.Clear();
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/afforest");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("afforest");
			XmlNodeList nodeList = rootNode.ChildNodes;
			
			foreach(XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("event"))
				{
					GameData.Afforest.Data data = new GameData.Afforest.Data();
					data._name = childNode.Attributes.GetNamedItem("type").Value;
					data._type = GameData.Afforest.Convert.ToType(data._name);
					data._increasePoint = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("increase").Value);
					_afforestList.Add (data);
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + "Doc/Data/afforest");
		}
	}

	public GameData.Achievement.Data[] GetAchievementArray()
	{
		return _achievementList.ToArray();
	}

	/// <summary>
	/// Rebuilds _achievementList in file order. Name, type, value, apple and google are all
	/// required.
	/// </summary>
	public void LoadAchievementData()
	{
		_achievementList.Clear();
		
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/achievement");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("achievement_list");
			XmlNodeList nodeList = rootNode.ChildNodes;
			
			foreach(XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("achievement"))
				{
					GameData.Achievement.Data data = new GameData.Achievement.Data();
					data._name = childNode.Attributes.GetNamedItem("name").Value;
					data._type = GameData.Achievement.Convert.ToType(childNode.Attributes.GetNamedItem("type").Value);
					data._value = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("value").Value);
					data._apple = childNode.Attributes.GetNamedItem("apple").Value;
					data._google = childNode.Attributes.GetNamedItem("google").Value;
					_achievementList.Add (data);
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + "Doc/Data/achievement");
		}
	}

	/// <summary>
	/// Picks one ad entry at random, weighted by _rate, and reports whether it has the requested
	/// type, so the chance of true is that type's total rate over the sum of all rates. For
	/// example, rates 3 (type A) and 1 (type B) give allRate 4. Random.Range(0, 4) yields 0 to 3:
	/// values 0 to 2 land on A, and 3 drops to 0 after subtracting A's 3, which is below B's rate
	/// of 1.
	/// </summary>
	public bool CheckAdvertismentRate(GameData.Advertisement.Type type)
	{
		int allRate = 0;
		for(int i = 0 ; i < _advertisementList.Count; i++)
		{
			if (_advertisementList[i] != null)
			{
				allRate += _advertisementList[i]._rate;
			}
		}
		// The int overload excludes the upper bound, so index stays below allRate. With no
		// entries, or all rates zero, no entry satisfies index < rate and the method returns
		// false.
		int index = UnityEngine.Random.Range (0, allRate);
		for (int i = 0 ; i < _advertisementList.Count; i++)
		{
			if (_advertisementList[i] != null)
			{
				if (index < _advertisementList[i]._rate)
				{
					return _advertisementList[i]._type == type;
				}
				index -= _advertisementList[i]._rate;
			}
		}
		return false;
	}
	/// <summary>
	/// Filters by type into a new array, in list order.
	/// </summary>
	public GameData.Advertisement.Data[] GetAdvertisementArray(GameData.Advertisement.Type type)
	{
		List<GameData.Advertisement.Data> list = new List<GameData.Advertisement.Data>();
		for(int i = 0 ;i < _advertisementList.Count; i ++)
		{
			if (_advertisementList[i]._type == type)
			{
				list.Add (_advertisementList[i]);
			}
		}
		return list.ToArray();
	}
	/// <summary>
	/// Rebuilds _advertisementList. The gold and iap amounts are parsed as BigInteger, so they can
	/// exceed the range of long.
	/// </summary>
	public void LoadAdvertisementData()
	{
		_advertisementList.Clear();
		
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/advertisement");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("ad_list");
			XmlNodeList nodeList = rootNode.ChildNodes;
			
			foreach(XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("ad"))
				{
					GameData.Advertisement.Data data = new GameData.Advertisement.Data();
					data._rate = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("rate").Value);
					data._type = GameData.Advertisement.Convert.ToType(childNode.Attributes.GetNamedItem("type").Value);
					// The text attribute is a key resolved through StringManager at load time, so
					// _text stores what GetString returned.
					data._text = StringManager.Instance.GetString(childNode.Attributes.GetNamedItem("text").Value);

					data._id = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("id").Value);
					data._acceptGold = BigInteger.Parse(childNode.Attributes.GetNamedItem("accept_gold").Value);
					data._acceptIap = BigInteger.Parse(childNode.Attributes.GetNamedItem("accept_iap").Value);
					data._denyGold = BigInteger.Parse(childNode.Attributes.GetNamedItem("deny_gold").Value);
					data._denyIap = BigInteger.Parse(childNode.Attributes.GetNamedItem("deny_iap").Value);
					_advertisementList.Add (data);
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + "Doc/Data/advertisement");
		}
	}

	public Dictionary<string, GameData.GameSound.Data> GetSoundDic()
	{
		return _soundDic;
	}
	
	/// <summary>
	/// Returns null for an unknown name, and also for a known name whose clip failed to load.
	/// </summary>
	public AudioClip GetAudioClip(string name)
	{
		if (_soundDic.ContainsKey(name)) {
			return _soundDic[name]._clip;
		} else
		{
			return null;
		}
	}

	/// <summary>
	/// Rebuilds _soundDic. Each sound element needs id, type, name and count, and its clip loads
	/// from Sound/ followed by the name.
	/// </summary>
	public void LoadSoundData()
	{
		_soundDic.Clear();
		
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/sound");
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);
			
			XmlNode rootNode = document.SelectSingleNode("sound_list");
			XmlNodeList nodeList = rootNode.ChildNodes;
			
			foreach(XmlNode childNode in nodeList)
			{
				if (childNode.Name.Equals("sound"))
				{
					GameData.GameSound.Data data;
					data = new GameData.GameSound.Data();
					data._id = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("id").Value);
					data._type = GameData.GameSound.Convert.ToType(childNode.Attributes.GetNamedItem("type").Value);
					data._name = childNode.Attributes.GetNamedItem("name").Value;
					data._clip = Resources.Load<AudioClip>("Sound/" + data._name);
					if (data._clip == null)
					{
						// Unlike the other loaders, this error is logged whether or not
						// GameManager.DEBUG is set, and the entry is still added.
						Debug.LogError("not found audio clip " + data._name);
					}
					data._count = System.Convert.ToInt32(childNode.Attributes.GetNamedItem("count").Value);
					// Add throws on a repeated name, which stops the load with the earlier sounds
					// already in place.
					_soundDic.Add (data._name, data);
				}
			}
		} else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : " + "Doc/Data/sound");
		}
	}
}
