/*
 * Maps game audio to Resources paths. Scene music, UI sounds and skill sounds are plain constants.
 * Car engine and character voice clips live in one flat Paths array. Per-car and per-character int
 * arrays hold indexes into Paths, and the lookup methods choose one of those arrays. Within a
 * car's array, position follows the BRAKE..NORMAL_START constants. For example,
 * GetSFXPathList(PassiveSkills.FerrariPassiveSkill)[NITRO_START] is SFX_Ferrari[2] = 2, which
 * gives Paths[2], the Ferrari nitro-start clip.
 */
using UnityEngine;

public class SFXPath
{
    /// <summary>
    /// The A and B constants form pairs for each location's music.
    /// </summary>
    public const string CITY_A = "Audio/Music/City_Battle_01_03_A";
    public const string CITY_B = "Audio/Music/City_Battle_01_03_B";
    public const string DESERT_A = "Audio/Music/Desert_Battle_01_02_A";
    public const string DESERT_B = "Audio/Music/Desert_Battle_01_02_B";
    public const string GARAGE_A = "Audio/Music/Garage_01_A";
    public const string GARAGE_B = "Audio/Music/Garage_01_B";
    public const string ZENGARDEN_A = "Audio/Music/Japan_A";
    public const string ZENGARDEN_B = "Audio/Music/Japan_B";
    public const string LOGIN_A = "Audio/Music/Main_Title_A";
    public const string LOGIN_B = "Audio/Music/Main_Title_B";

    /// <summary>
    /// UI sounds sit under Audio/UI_sfx, the same folder as UISFXPath.
    /// </summary>
    public const string OPEN_CUBE = "Audio/UI_sfx/sfx_overload_open_cube";
    public const string OPEN_CARD = "Audio/UI_sfx/sfx_overload_opencard_rare";
    public const string LEVEL_UP = "Audio/UI_sfx/sfx_overload_levelup";
    public const string CHIP_SELECT = "Audio/UI_sfx/sfx_overload_chip_select";
    public const string SKILL_LEARN = "Audio/UI_sfx/sfx_oveload_skill_learn";
    public const string APPLY = "Audio/UI_sfx/sfx_overload_apply";
	public const string TAP = "Audio/UI_sfx/sfx_overload_tap_button_general";

    /// <summary>
    /// Paths containing spaces are used as written, because Resources paths are matched exactly.
    /// </summary>
    public const string JAMMING = "Audio/CarSFX/Support Skills/Jamming_01";
    public const string NITRO = "Audio/CarSFX/Support Skills/Nitro_01";
    public const string REPAIR = "Audio/CarSFX/Support Skills/Repair_01";
    public const string SHIELD = "Audio/CarSFX/Support Skills/Shield_01";
    public const string GET_ITEM = "Audio/CarSFX/Getting Items/Get_Items_01";

    /// <summary>
    /// Each car array lists five Paths indexes in the order brake, end, nitro start, normal run,
    /// normal start. Changing the order of Paths means updating these indexes.
    /// </summary>
    public static int[] SFX_Ferrari = { 0, 1, 2, 3, 4 };
    public static int[] SFX_Humvee = { 5, 6, 7, 8, 9 };
    /// <summary>
    /// SFX_Assassin points at entries 10-14, the Lamborghini folder, and SFX_Bus points at 15-19,
    /// the Van folder.
    /// </summary>
    public static int[] SFX_Assassin = { 10, 11, 12, 13, 14 };
    public static int[] SFX_Bus = { 15, 16, 17, 18, 19 };
    /// <summary>
    /// Bigfoot and the cars after it were appended at the end of Paths, so their indexes (86 and
    /// above) are not next to the earlier cars.
    /// </summary>
    public static int[] SFX_Bigfoot = { 86, 87, 88, 89, 90 };
    public static int[] SFX_Police = { 31, 32, 33, 34, 35 };
    public static int[] SFX_Tesla = { 26, 27, 28, 29, 30 };
    public static int[] SFX_Icecream = { 91, 92, 93, 94, 95 };
    public static int[] SFX_Ambulance = { 96, 97, 98, 99, 100 };
    public static int[] SFX_Motor = { 101, 102, 103, 104, 105 };

    /// <summary>
    /// Groups of general effects. GetRandomClipPath picks one entry at random from one of these.
    /// </summary>
    public static int[] SFX_Crash = { 20, 21 };
    public static int[] SFX_Drift = { 22, 23 };
    public static int[] SFX_Explode = { 24, 25 };


    /// <summary>
    /// Each character has five consecutive voice lines. The arrays are declared in a different
    /// order from their blocks in Paths, so each index range must be checked against Paths.
    /// </summary>
    public static int[] Voice_Stark = { 71, 72, 73, 74, 75 };
    public static int[] Voice_Karl = { 61, 62, 63, 64, 65 };
    public static int[] Voice_Hanzo = { 41, 42, 43, 44, 45 };
    public static int[] Voice_Zurlo = { 76, 77, 78, 79, 80 };
    public static int[] Voice_Constance = { 36, 37, 38, 39, 40 };
    public static int[] Voice_Hye = { 46, 47, 48, 49, 50 };
    public static int[] Voice_DrNikola = { 81, 82, 83, 84, 85 };
    public static int[] Voice_Issac = { 51, 52, 53, 54, 55 };
    public static int[] Voice_Linh = { 56, 57, 58, 59, 60 };
    public static int[] Voice_RCR = { 66, 67, 68, 69, 70 };

    /// <summary>
    /// Index comments mark each entry's position. Inserting or removing an entry shifts every later
    /// index and breaks every int array above.
    /// </summary>
    public static string[] Paths = new string[]
    {
        "Audio/CarSFX/Ferarri/FER_Brake", //0
        "Audio/CarSFX/Ferarri/FER_End", //1
        "Audio/CarSFX/Ferarri/FER_Nitro_Start", //2
        "Audio/CarSFX/Ferarri/FER_Normal_Run", //3
        "Audio/CarSFX/Ferarri/FER_Normal_Start", //4


        "Audio/CarSFX/Humvee/HUM_Brake", //5
        "Audio/CarSFX/Humvee/HUM_End", //6
        "Audio/CarSFX/Humvee/HUM_Nitro_Start",//7
        "Audio/CarSFX/Humvee/HUM_Normal_Run",//8
        "Audio/CarSFX/Humvee/HUM_Normal_Start", //9

        "Audio/CarSFX/Lamborghini/LAM_Brake", //10
        "Audio/CarSFX/Lamborghini/LAM_End",//11
        "Audio/CarSFX/Lamborghini/LAM_Nitro_Start",//12
        "Audio/CarSFX/Lamborghini/LAM_Normal_Run",//13
        "Audio/CarSFX/Lamborghini/LAM_Normal_Start",//14


        "Audio/CarSFX/Van/VAN_Brake",//15
        "Audio/CarSFX/Van/VAN_End",//16
        "Audio/CarSFX/Van/VAN_Nitro_Start",//17
        "Audio/CarSFX/Van/VAN_Normal_Run",//18
        "Audio/CarSFX/Van/VAN_Normal_Start",//19


        "Audio/SFX/Crash_01",//20
        "Audio/SFX/Crash_02",//21

        "Audio/SFX/Drift_01",//22
        "Audio/SFX/Drift_02",//23

        "Audio/SFX/Explode_01",//24
        "Audio/SFX/Explode_02",//25

        "Audio/CarSFX/Tesla/TEL_Brake",//26
        "Audio/CarSFX/Tesla/TEL_End",//27
        "Audio/CarSFX/Tesla/TEL_Nitro_Start",//28
        "Audio/CarSFX/Tesla/TEL_Normal_Run",//29
        "Audio/CarSFX/Tesla/TEL_Normal_Start",//30


        "Audio/CarSFX/Police/POL_Brake",//31
        "Audio/CarSFX/Police/POL_End",//32
        "Audio/CarSFX/Police/POL_Nitro_Start",//33
        "Audio/CarSFX/Police/POL_Normal_Run",//34
        "Audio/CarSFX/Police/POL_Normal_Start",//35

        "Audio/Voice/Constance_01_01", //36
        "Audio/Voice/Constance_02_01", //37
        "Audio/Voice/Constance_03_01", //38
        "Audio/Voice/Constance_04_01", //39
        "Audio/Voice/Constance_05_01", //40


        "Audio/Voice/Hanzo_01_01", //41
        "Audio/Voice/Hanzo_02_01", //42
        "Audio/Voice/Hanzo_03_01", //43
        "Audio/Voice/Hanzo_04_01", //44
        "Audio/Voice/Hanzo_05_01", //45

        "Audio/Voice/Hye_01_01", //46
        "Audio/Voice/Hye_02_01", //47
        "Audio/Voice/Hye_03_01", //48
        "Audio/Voice/Hye_04_01", //49
        "Audio/Voice/Hye_05_01", //50

        "Audio/Voice/Issac_01_01", //51
        "Audio/Voice/Issac_02_01", //52
        "Audio/Voice/Issac_03_01", //53
        "Audio/Voice/Issac_04_01", //54
        "Audio/Voice/Issac_05_01", //55

        "Audio/Voice/Linh_01_01", //56
        "Audio/Voice/Linh_02_01", //57
        "Audio/Voice/Linh_03_01", //58
        "Audio/Voice/Linh_04_01", //59
        "Audio/Voice/Linh_05_01", //60

        "Audio/Voice/Karl_01_01", //61
        "Audio/Voice/Karl_02_01", //62
        "Audio/Voice/Karl_03_01", //63
        "Audio/Voice/Karl_04_01", //64
        "Audio/Voice/Karl_05_01", //65

        "Audio/Voice/RCR_01_01", //66
        "Audio/Voice/RCR_02_01", //67
        "Audio/Voice/RCR_03_01", //68
        "Audio/Voice/RCR_04_01", //69
        "Audio/Voice/RCR_05_01", //70

        "Audio/Voice/Stark_01_01", //71
        "Audio/Voice/Stark_02_01", //72
        "Audio/Voice/Stark_03_01", //73
        "Audio/Voice/Stark_04_01", //74
        "Audio/Voice/Stark_05_01", //75

        "Audio/Voice/Zurlo_01_01", //76
        "Audio/Voice/Zurlo_02_01", //77
        "Audio/Voice/Zurlo_03_01", //78
        "Audio/Voice/Zurlo_04_01", //79
        "Audio/Voice/Zurlo_05_01", //80

        "Audio/Voice/Nikola_01_01", //81
        "Audio/Voice/Nikola_02_01", //82
        "Audio/Voice/Nikola_03_01", //83
        "Audio/Voice/Nikola_04_01", //84
        "Audio/Voice/Nikola_05_01", //85

        "Audio/CarSFX/Bigfoot/Bigfoot_Brake", //86
        "Audio/CarSFX/Bigfoot/Bigfoot_End", //87
        "Audio/CarSFX/Bigfoot/Bigfoot_Nitro_Start", //88
        "Audio/CarSFX/Bigfoot/Bigfoot_Normal_Run", //89
        "Audio/CarSFX/Bigfoot/Bigfoot_Normal_Start", //90

        "Audio/CarSFX/Icecream/Icecream_Brake", //91
        "Audio/CarSFX/Icecream/Icecream_End", //92
        "Audio/CarSFX/Icecream/Icecream_Nitro_Start", //93
        "Audio/CarSFX/Icecream/Icecream_Normal_Run", //94
        "Audio/CarSFX/Icecream/Icecream_Normal_Start", //95

        "Audio/CarSFX/Ambulance/AM_Brake", //96
        "Audio/CarSFX/Ambulance/AM_End", //97
        "Audio/CarSFX/Ambulance/AM_Nitro_Start", //98
        "Audio/CarSFX/Ambulance/AM_Normal_Run", //99
        "Audio/CarSFX/Ambulance/AM_Normal_Start", //100

        "Audio/CarSFX/Motor/Motor_Brake", //101
        "Audio/CarSFX/Motor/Motor_End", //102
        "Audio/CarSFX/Motor/Motor_Nitro_Start", //103
        "Audio/CarSFX/Motor/Motor_Normal_Run", //104
        "Audio/CarSFX/Motor/Motor_Normal_Start" //105
    };

    //result: 0-brake,1-end,2-nitro,3-normalrun,4-normalstart

    public const int BRAKE = 0;
    /// <summary>
    /// These are positions inside a car array such as SFX_Ferrari, not indexes into Paths.
    /// </summary>
    public const int END = 1;
    public const int NITRO_START = 2;
    public const int NORMAL_RUN = 3;
    public const int NORMAL_START = 4;
    /// <summary>
    /// Folder prefixes for building paths by concatenation. For example, CarSFXPath + FerarriPath
    /// yields "Audio/CarSFX/Ferarri/", the same folder used in Paths, with its spelling kept.
    /// </summary>
    public const string CarPath = "Audio/Car/";
    public const string DefaultSFXPath = "Audio/SFX/";
    public const string CarSFXPath = "Audio/CarSFX/";
    public const string VoicePath = "Audio/Voice/";
    public const string MusicPath = "Audio/Music/";

    public const string MachineGunPath = "Machine Gun/";
    public const string GeneralPath = "General/";
    public const string UISFXPath = "Audio/UI_sfx/";

    public const string FerarriPath = "Ferarri/";
    public const string HumveePath = "Humvee/";
    public const string LamborghiniPath = "Lamborghini/";
    public const string VanPath = "Van/";
    public const string TeslaPath = "Tesla/";
    public const string PolicePath = "Police/";
    public const string AmbulancePath = "Ambulance/";
    public const string MotorPath = "Motor/";
    public const string BigfootPath = "Bigfoot/";
    public const string IcecreamPath = "Icecream/";

    /// <summary>
    /// Returns the shared static array itself, so a caller that writes into it changes the mapping
    /// for everyone. Cars not listed return null, and callers must check for that before indexing.
    /// </summary>
    public static int[] GetSFXPathList(PassiveSkills carID)
    {
        switch (carID)
        {
            case PassiveSkills.FerrariPassiveSkill:
                return SFX_Ferrari;
            case PassiveSkills.HummerPassiveSkill:
                return SFX_Humvee;
            case PassiveSkills.AssassinPassiveSkill:
                return SFX_Assassin;
            case PassiveSkills.VanPassiveSkill:
                return SFX_Bus;
            case PassiveSkills.BigfootPassiveSkill:
                return SFX_Bigfoot;
            case PassiveSkills.PolicePassiveSkill:
                return SFX_Police;
            case PassiveSkills.TeslaPassiveSkill:
                return SFX_Tesla;
            case PassiveSkills.AmbulancePassiveSkill:
                return SFX_Ambulance;
            case PassiveSkills.MotorPassiveSkill:
                return SFX_Motor;
            case PassiveSkills.IceCreamPassiveSkill:
                return SFX_Icecream;
            default:
                return null;
        }
    }

    /// <summary>
    /// IDs 1-9 map to named characters. Every other value, including 0 and negatives, falls back to
    /// Voice_Constance, so this never returns null.
    /// </summary>
    public static int[] GetVoicePathList(int carID)
    {
        switch (carID)
        {
            case 1:
                return Voice_Stark;
            case 2:
                return Voice_Karl;
            case 3:
                return Voice_Zurlo;
            case 4:
                return Voice_DrNikola;
            case 5:
                return Voice_Hanzo;
            case 6:
                return Voice_Hye;
            case 7:
                return Voice_Issac;
            case 8:
                return Voice_Linh;
            case 9:
                return Voice_RCR;
            default:
                return Voice_Constance;
        }
    }

    /// <summary>
    /// Explode and Drift pick from their own arrays. Every other SFX_General value falls through to
    /// the crash clips.
    /// </summary>
    public static string GetRandomClipPath(SFX_General type)
    {
        int[] listPath;
        switch (type)
        {
            case SFX_General.Explode: listPath = SFX_Explode; break;
            case SFX_General.Drift: listPath = SFX_Drift; break;
            default: listPath = SFX_Crash; break;
        }

        // The integer Random.Range excludes the upper bound, so with two entries index is 0 or 1
        // and always valid.
        var index = UnityEngine.Random.Range(0, listPath.Length);
        return Paths[listPath[index]];
    }
}
