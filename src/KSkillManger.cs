/*
 * Holds skill definitions grouped in the inspector, flattens them into one list on enable, and
 * finds groups by name or skills by skillName.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KSkillManger : MonoBehaviour {

    public static KSkillManger Instance;
    [Serializable]
    public class SkillItemGroup
    {
        public string groupName;
        public KSkillItem[] items;
    }
    public SkillItemGroup[] itemGroups;
    List<KSkillItem> _skillItems = new List<KSkillItem>();

	/// <summary>
	/// Appends without clearing, so each re-enable adds the same skills again; name lookups still
	/// return the first match.
	/// </summary>
	public void Load()
	{
		foreach(SkillItemGroup group in itemGroups)
		{
			foreach(KSkillItem item in group.items)
			{
                _skillItems.Add(item);
			}
        }
    }
    public SkillItemGroup GetSkillGroup(string groupName)
    {
        return Array.Find(itemGroups, delegate(SkillItemGroup g)
        {
            return g.groupName == groupName;
        });
    }
    public KSkillItem GetSkillByName(string skillName)
    {
        return _skillItems.Find(delegate(KSkillItem p)
        {
            return p.skillName == skillName;
        });
    }

    void Awake() { 
        Instance = this;
    }
    void OnEnable()
    {  
        Load();    
    }
}
