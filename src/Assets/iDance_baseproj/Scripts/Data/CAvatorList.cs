using UnityEngine;
using System.Collections.Generic;

public class CAvatorList : CScriptableObject
{
	public static CAvatorList g_avatorList
	{
		get
		{
			if (_avatorList == null)
			{
				_avatorList = CLoadPkgMgr.get<CAvatorList>("_avatorList");
			}
			return _avatorList;
		}
	}

	public enum EAvatorSkill
	{
		NONE,
		EXP_BOOST,
		EXP_BOOST_GENRE,
		HP_BOOST,
		HEAL_BOOST
	}

	public enum EAvatorCurrency
	{
		NONE,
		BIT,
		FRAG
	}

	[System.Serializable]
	public class AvatorSkill
	{
		public EAvatorSkill type;
		public int percent;
		public string genre;
	}

	[System.Serializable]
	public class AvatorInfo
	{
		public string id;
		public string prefabId;
		public int price;
		public EAvatorCurrency curreny;
		public List<AvatorSkill> skills = new List<AvatorSkill>();

		public int getExpBoost(string genre)
		{
			int boost = 0;
			foreach (AvatorSkill s in skills)
			{
				if (s.type == EAvatorSkill.EXP_BOOST || (s.type == EAvatorSkill.EXP_BOOST_GENRE && s.genre == genre))
				{
					boost += s.percent;
				}
			}
			return boost;
		}

		public int getHpBoost()
		{
			return getBoost(EAvatorSkill.HP_BOOST);
		}

		public int getHealBoost()
		{
			return getBoost(EAvatorSkill.HEAL_BOOST);
		}

		private int getBoost(EAvatorSkill type)
		{
			int boost = 0;
			foreach (AvatorSkill s in skills)
			{
				if (s.type == type)
				{
					boost += s.percent;
				}
			}
			return boost;
		}
	}

	public List<AvatorInfo> avators = new List<AvatorInfo>();
	private static CAvatorList _avatorList;

	public AvatorInfo this[string id]
	{
		get
		{
			foreach (AvatorInfo a in avators)
			{
				if (a.id == id)
				{
					return a;
				}
			}
			return null;
		}
	}

	public override List<Object> getSubObject()
	{
		return null;
	}
};
