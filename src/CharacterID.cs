/*
 * Integer ids for ten characters, one distinct constant each, so code can compare or switch on
 * them by name.
 */
using UnityEngine;

public class CharacterID
{
	//list id from 0-9
	public const int BIGFOOT = 0;
	public const int FERRARI = 1;
	public const int HUMMER = 2;
	public const int BUS = 3;
	public const int TESLA = 4;
	public const int ASSASSIN = 5;
	public const int POLICE = 6;
	public const int ICE_CREAM = 7;
	public const int AMBULANCE = 8;
	public const int MOTOR = 9;
}
