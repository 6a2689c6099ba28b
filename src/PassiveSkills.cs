/*
 * Passive skill ids; NonePassiveSkill is 0, and the ten others count up from 1 to 10.
 */
using UnityEngine;

public enum PassiveSkills
{
    NonePassiveSkill = 0,

    VanPassiveSkill,

    FerrariPassiveSkill,

    HummerPassiveSkill,

    BigfootPassiveSkill,

    TeslaPassiveSkill,

    AssassinPassiveSkill,

    PolicePassiveSkill,

    AmbulancePassiveSkill,

    MotorPassiveSkill,

    IceCreamPassiveSkill,
};
