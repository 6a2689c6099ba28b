/*
 * String names for three car classes, plus separate integer codes running from None 0 to Tanker 4.
 */
using UnityEngine;

public class CarClass
{
    public const string FIGHTER = "Fighter";
    public const string TANKER = "Tanker";
    public const string ASSASSIN = "Assassin";

    public const int None = 0;
    public const int AllClasses = 1;
    public const int Assassin = 2;
    public const int Fighter = 3;
    public const int Tanker = 4;
}
