/*
 * Holds plain value bundles for bots in a match: identity and loadout that outlive a respawn,
 * per-match combat counters and flags, and a position, rotation and velocity snapshot.
 */
using UnityEngine;

public struct BotPersistentDataStructure
{
	public uint unetID;
	public byte carId;
	public byte supportSkillId;
	public byte level;
	public byte team;
	public string nickName;

	public BotPersistentDataStructure(uint _unetID, byte _carId, byte _supportSkillId, byte _level, byte _team, string _nickName)
	{
		this.unetID = _unetID;
		this.carId = _carId;
		this.level = _level;
		this.nickName = _nickName;
		this.team = _team;
		this.supportSkillId = _supportSkillId;
	}
}

public struct BotPropertyStructure
{
	public short maxHP;
	public byte countKilled;
	public byte countDead;
	public byte countAssist;
	public byte curKillStreak;
	public bool isDie;
	public bool isRespawn;

	public BotPropertyStructure(short _maxHP)
	{
		this.maxHP = _maxHP;
		// The chained assignment zeroes all four counters, so a new record starts with no kills,
		// deaths, assists or streak.
		this.countKilled = this.countDead = this.countAssist = this.curKillStreak = 0;
		isDie = false;
		isRespawn = false;
	}
}

public struct BotTransformStructure
{
	public Vector3 pos;
	public Vector3 rot;
	public Vector3 vel;

	public BotTransformStructure(Vector3 _pos, Vector3 _rot, Vector3 _vel)
	{
		pos = _pos;
		rot = _rot;
		vel = _vel;
	}
}
