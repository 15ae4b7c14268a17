/*
 * Turns comma-separated argument strings of battle ability script commands into typed parameter
 * structs, with one analyzer per command kind. Each analyzer creates its struct, calls Reset to
 * load defaults, splits the text on commas, and returns those defaults untouched when its
 * required-field check fails. Otherwise it reads fields by fixed position through the private
 * Parse helpers. The helpers keep the struct's current value when a position is past the end of
 * the array or holds an empty field, so trailing fields can be omitted. Malformed numbers or
 * booleans are not caught and throw from the .NET parse methods to the caller.
 */
using System;
using UnityEngine;

public class BattleAbilityScript : ScriptSheet
{
    public BattleAbilityScript()
    {
    }

    /// <summary>
    /// Only names are declared here, so each entry's value follows declaration order starting at 0;
    /// inserting or reordering entries shifts every later value.
    /// </summary>
    public enum Method
    {
        StartScript,
        EndScript,
        ResetScript,
        StartEffect,
        StartMotion,
        StopMotion,
        StartCameraSet,
        SecondCameraStart,
        CameraShake,
        ChainSkipTiming,
        PlaySE,
        PlayUIDamage,
        MoveEffect,
        PlayScript,
        StartMapFade,
        EndMapFade,
        StartScaleBlur,
        CharacterEnable,
        CharacterLiveEnable,
        StartErase,
        SetPosition,
        SetRotation,
        SetMotion,
        ResetMotion,
        ResetCharacterPosition,
        SetFaceTo,
        EnablePlayerEffect,
        EnableShadow,
        ResetReadyMotion
    };

    /// <summary>
    /// At least 10 fields (indexes 0 to 9) are required: prefab, attach name, team, lifetime and
    /// two x,y,z triples; with fewer, every field keeps its Reset default. Index 10 (delay) and
    /// index 11 (attachmember) are optional, so "fx,bone,1,2,0,1,0,0,90,0" gives delay 0 and
    /// attachmember -1.
    /// </summary>
    static public BattleAbilityScript.tStartEffect StartEffectAnalyzer(string args)
    {
        // The struct is a value type, so output is a local that is returned by value and each
        // caller receives its own copy.
        BattleAbilityScript.tStartEffect output = new BattleAbilityScript.tStartEffect();
        output.Reset();

        // string.Split always returns at least one element; an empty args string yields a single
        // empty field rather than an empty array.
        string[] array = args.Split(',');
        if (array.Length < 10)
        {
            return output;
        }
        output.prefabname = StringParse(array, 0, output.prefabname);
        output.attachname = StringParse(array, 1, output.attachname);
        output.attachteam = IntParse(array, 2, output.attachteam);
        output.lifetime = FloatParse(array, 3, output.lifetime);
        output.offset = Vector3Parse(array, 4, 5, 6, output.offset);
        output.offsetrot = Vector3Parse(array, 7, 8, 9, output.offsetrot);
        // These two indexes lie past the ten required fields, so on a ten-field string both reads
        // fall back to the Reset values.
        output.delay = FloatParse(array, 10, output.delay);
        output.attachmember = IntParse(array, 11, output.attachmember);
        return (output);
    }

    /// <summary>
    /// Fields 0 to 4 are required (motion number, team, category, name, wait) and 5 to 8 are
    /// optional. "2,1,0,attack,0.5" has five fields, so attachmember stays 0 and the three flags
    /// stay false; "2,1,0,attack" has only four and returns every default, dropping even the given
    /// motion number.
    /// </summary>
    static public BattleAbilityScript.tStartMotion StartMotionAnalyzer(string args)
    {
        BattleAbilityScript.tStartMotion output = new BattleAbilityScript.tStartMotion();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 5)
        {
            return output;
        }

        output.motionnumber = IntParse(array, 0, output.motionnumber);
        output.attachteam = IntParse(array, 1, output.attachteam);
        output.category = IntParse(array, 2, output.category);
        output.motionname = StringParse(array, 3, output.motionname);
        output.wait = FloatParse(array, 4, output.wait);
        output.attachmember = IntParse(array, 5, output.attachmember);
        output.is_blow = BoolParse(array, 6, output.is_blow);
        output.is_frontup = BoolParse(array, 7, output.is_frontup);
        output.is_damagemotion = BoolParse(array, 8, output.is_damagemotion);
        return (output);
    }

    /// <summary>
    /// Empty args returns attachteam 0; any fields after the first are ignored.
    /// </summary>
    static public BattleAbilityScript.tStopMotion StopMotionAnalyzer(string args)
    {
        BattleAbilityScript.tStopMotion output = new BattleAbilityScript.tStopMotion();
        output.Reset();

        string[] array = args.Split(',');
        // Empty args splits into one empty element, which the Equals test catches, so the Reset
        // defaults are returned.
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.attachteam = IntParse(array, 0, output.attachteam);
        return (output);
    }

    /// <summary>
    /// Reads a single float from field 0: "0.25" gives delay 0.25, while empty args leaves 0.
    /// </summary>
    static public BattleAbilityScript.tPlayUIDamage PlayUIDamgeAnalyzer(string args)
    {
        BattleAbilityScript.tPlayUIDamage output = new BattleAbilityScript.tPlayUIDamage();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.delay = FloatParse(array, 0, output.delay);

        return (output);
    }

    /// <summary>
    /// Needs at least three fields (set name, incidence, is_all); team and member are optional.
    /// "cam01,0.5,true" yields team -1 and member 0, the Reset values.
    /// </summary>
    static public BattleAbilityScript.tStartCameraSet StartCameraSetAnalyzer(string args)
    {
        BattleAbilityScript.tStartCameraSet output = new BattleAbilityScript.tStartCameraSet();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 3)
        {
            return output;
        }

        output.cameraset = StringParse(array, 0, output.cameraset);
        output.incidence = FloatParse(array, 1, output.incidence);
        output.is_all = BoolParse(array, 2, output.is_all);
        output.team = IntParse(array, 3, output.team);
        output.member = IntParse(array, 4, output.member);
        return (output);
    }

    /// <summary>
    /// Both fields are required: "0.3" alone has fewer than two, so intensity and dec both stay 0
    /// rather than intensity becoming 0.3.
    /// </summary>
    static public BattleAbilityScript.tCameraShake CameraShakeAnalyzer(string args)
    {
        BattleAbilityScript.tCameraShake output = new BattleAbilityScript.tCameraShake();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 2)
        {
            return output;
        }

        output.intensity = FloatParse(array, 0, output.intensity);
        output.dec = FloatParse(array, 1, output.dec);

        return (output);
    }

    /// <summary>
    /// Only the sound name is required. "se_hit" gives is_all false and delay 0; "se_hit,true,0.1"
    /// sets both.
    /// </summary>
    static public BattleAbilityScript.tPlaySE PlaySEAnalyzer(string args)
    {
        BattleAbilityScript.tPlaySE output = new BattleAbilityScript.tPlaySE();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }

        output.sename = StringParse(array, 0, output.sename);
        output.is_all = BoolParse(array, 1, output.is_all);
        output.delay = FloatParse(array, 2, output.delay);

        return (output);
    }

    /// <summary>
    /// Fourteen positional fields, of which only the prefab name must be non-empty. Triples sit at
    /// 3 to 5 and 6 to 8, and the from/to attach name and team pairs at 9 to 12, so a value skipped
    /// in the middle must still be written as an empty slot to keep later positions aligned.
    /// </summary>
    static public BattleAbilityScript.tMoveEffect MoveEffectAnalyzer(string args)
    {
        BattleAbilityScript.tMoveEffect output = new BattleAbilityScript.tMoveEffect();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }

        output.prefabname = StringParse(array, 0, output.prefabname);
        output.movetime = FloatParse(array, 1, output.movetime);
        output.lifetime = FloatParse(array, 2, output.lifetime);
        output.offset = Vector3Parse(array, 3, 4, 5, output.offset);
        output.offsetrot = Vector3Parse(array, 6, 7, 8, output.offsetrot);
        output.from_attachname = StringParse(array, 9, output.from_attachname);
        output.from_attachteam = IntParse(array, 10, output.from_attachteam);
        output.to_attachname = StringParse(array, 11, output.to_attachname);
        output.to_attachteam = IntParse(array, 12, output.to_attachteam);
        output.delay = FloatParse(array, 13, output.delay);

        return (output);
    }

    /// <summary>
    /// Reads one integer; empty args leaves 0, and a value such as "1.5" throws from int.Parse.
    /// </summary>
    static public BattleAbilityScript.tPlayScript PlayScriptAnalyzer(string args)
    {
        BattleAbilityScript.tPlayScript output = new BattleAbilityScript.tPlayScript();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }

        output.scriptnumber = IntParse(array, 0, output.scriptnumber);
        return (output);

    }

    /// <summary>
    /// Empty args still produces one empty field, which every helper treats as missing, so the
    /// result is the Reset defaults, including the non-zero alpha_rate, blur_offset and dec.
    /// </summary>
    static public BattleAbilityScript.tStartScaleBlur StartScaleBlurAnalyzer(string args)
    {
        BattleAbilityScript.tStartScaleBlur output = new BattleAbilityScript.tStartScaleBlur();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1)
        {
            return output;
        }

        output.team = IntParse(array, 0, output.team);
        output.attachname = StringParse(array, 1, output.attachname);
        output.alpha_rate = FloatParse(array, 2, output.alpha_rate);
        output.blur_offset = FloatParse(array, 3, output.blur_offset);
        output.life = FloatParse(array, 4, output.life);
        output.offset3d = Vector3Parse(array, 5, 6, 7, output.offset3d);
        output.dec = FloatParse(array, 8, output.dec);

        return (output);
    }

    /// <summary>
    /// flag is parsed as an integer, not a boolean: "0,1,0.5,1" sets team 0, member 1, delay 0.5
    /// and flag 1, while "true" in field 3 would throw.
    /// </summary>
    static public BattleAbilityScript.tCharacterLiveEnable CharacterLiveEnableAnalyzer(string args)
    {
        BattleAbilityScript.tCharacterLiveEnable output = new BattleAbilityScript.tCharacterLiveEnable();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.team = IntParse(array, 0, output.team);
        output.member = IntParse(array, 1, output.member);
        output.delay = FloatParse(array, 2, output.delay);
        output.flag = IntParse(array, 3, output.flag);
        return (output);
    }

    /// <summary>
    /// Reads team then member; a lone "1" gives team 1 and member 0.
    /// </summary>
    static public BattleAbilityScript.tCharacterErase CharacterEraseAnalyzer(string args)
    {
        BattleAbilityScript.tCharacterErase output = new BattleAbilityScript.tCharacterErase();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.team = IntParse(array, 0, output.team);
        output.member = IntParse(array, 1, output.member);
        return (output);
    }

    /// <summary>
    /// Position occupies fields 2 to 4 and rotation 5 to 7, and each component falls back to zero
    /// on its own; the motion name at 8 is optional.
    /// </summary>
    static public BattleAbilityScript.tCharacterMove CharacterMoveAnalyzer(string args)
    {
        BattleAbilityScript.tCharacterMove output = new BattleAbilityScript.tCharacterMove();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.team = IntParse(array, 0, output.team);
        output.member = IntParse(array, 1, output.member);
        output.position = Vector3Parse(array, 2, 3, 4, output.position);
        output.rotation = Vector3Parse(array, 5, 6, 7, output.rotation);
        output.motion = StringParse(array, 8, output.motion);
        return (output);
    }

    /// <summary>
    /// Uses the same team, member layout as CharacterEraseAnalyzer.
    /// </summary>
    static public BattleAbilityScript.tResetMotion ResetMotionAnalyzer(string args)
    {
        BattleAbilityScript.tResetMotion output = new BattleAbilityScript.tResetMotion();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.team = IntParse(array, 0, output.team);
        output.member = IntParse(array, 1, output.member);
        return (output);
    }

    /// <summary>
    /// is_faceto at index 2 goes through bool.Parse, so it must be written as true or false; "1"
    /// throws.
    /// </summary>
    static public BattleAbilityScript.tSetFaceTo SetFaceToAnalyzer(string args)
    {
        BattleAbilityScript.tSetFaceTo output = new BattleAbilityScript.tSetFaceTo();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.team = IntParse(array, 0, output.team);
        output.member = IntParse(array, 1, output.member);
        output.is_faceto = BoolParse(array, 2, output.is_faceto);

        return (output);
    }

    /// <summary>
    /// Empty args returns enable false, the same result as an explicit "false".
    /// </summary>
    static public BattleAbilityScript.tEnablePlayerEffect EnablePlayerEffectAnalyzer(string args)
    {
        BattleAbilityScript.tEnablePlayerEffect output = new BattleAbilityScript.tEnablePlayerEffect();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.enable = BoolParse(array, 0, output.enable);
        return (output);
    }

    /// <summary>
    /// Layout is team, member, enable; omitted fields keep 0, 0 and false.
    /// </summary>
    static public BattleAbilityScript.tEnableShadow EnableShadowAnalyzer(string args)
    {
        BattleAbilityScript.tEnableShadow output = new BattleAbilityScript.tEnableShadow();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.team = IntParse(array, 0, output.team);
        output.member = IntParse(array, 1, output.member);
        output.enable = BoolParse(array, 2, output.enable);
        return (output);
    }

    /// <summary>
    /// Reads team and member with the same layout as ResetMotionAnalyzer.
    /// </summary>
    static public BattleAbilityScript.tResetReadyMotion ResetReadyMotionAnalyzer(string args)
    {
        BattleAbilityScript.tResetReadyMotion output = new BattleAbilityScript.tResetReadyMotion();
        output.Reset();

        string[] array = args.Split(',');
        if (array.Length < 1 || array[0].Equals(string.Empty))
        {
            return output;
        }
        output.team = IntParse(array, 0, output.team);
        output.member = IntParse(array, 1, output.member);
        return (output);
    }

    /// <summary>
    /// Returns defparam when index is past the end of the array or the field is empty. Otherwise
    /// bool.Parse accepts only true or false in any letter case, with surrounding whitespace
    /// allowed, and throws FormatException for anything else, such as "1".
    /// </summary>
    private static bool BoolParse(string[] array, int index, bool defparam)
    {
        bool it = defparam;
        if ((array.Length > index) && !array[index].Equals(string.Empty) && (array[index] != null))
        {
            it = bool.Parse(array[index]);
        }
        return it;
    }

    /// <summary>
    /// float.Parse uses the invariant culture, so the decimal separator is always a point whatever
    /// the device locale. Text that does not parse throws FormatException.
    /// </summary>
    private static float FloatParse(string[] array, int index, float defparam)
    {
        float it = defparam;
        if ((array.Length > index) && !array[index].Equals(string.Empty) && (array[index] != null))
        {
            it = float.Parse(array[index], System.Globalization.CultureInfo.InvariantCulture);
        }
        return it;
    }

    /// <summary>
    /// Uses the same fallback rule as BoolParse. int.Parse rejects decimals such as "2.0" with
    /// FormatException and throws OverflowException for values outside the Int32 range.
    /// </summary>
    private static int IntParse(string[] array, int index, int defparam)
    {
        int it = defparam;
        if ((array.Length > index) && !array[index].Equals(string.Empty) && (array[index] != null))
        {
            it = int.Parse(array[index]);
        }
        return it;
    }

    /// <summary>
    /// Unlike the numeric helpers, this does not treat an empty field as missing: an empty slot
    /// returns string.Empty, which matches every string default in these structs. Spaces next to
    /// commas are kept as part of the value.
    /// </summary>
    private static string StringParse(string[] array, int index, string defparam)
    {
        string it = defparam;
        if ((array.Length > index) && (array[index] != null))
        {
            it = array[index];
        }
        return it;
    }

    /// <summary>
    /// Each component is parsed independently, so a short array fills only the leading components.
    /// With 5 fields and indexes 4, 5, 6, x comes from field 4 while y and z keep defparam's
    /// values.
    /// </summary>
    private static Vector3 Vector3Parse(string[] array, int index1, int index2, int index3, Vector3 defparam)
    {
        Vector3 it = defparam;
        it.x = FloatParse(array, index1, defparam.x);
        it.y = FloatParse(array, index2, defparam.y);
        it.z = FloatParse(array, index3, defparam.z);
        return it;
    }

    //演出開始
    public struct tStartEffect
    {
        public string prefabname;
        public string attachname;
        public int attachteam;
        public int attachmember;
        public float lifetime;
        public Vector3 offset;
        public Vector3 offsetrot;
        public float delay;
        /// <summary>
        /// Called by StartEffectAnalyzer before parsing; every field not overwritten by the text
        /// keeps the value set here.
        /// </summary>
        public void Reset()
        {
            prefabname = string.Empty;
            attachname = string.Empty;
            attachteam = 0;
            // attachmember starts at -1 while attachteam starts at 0, and the analyzer keeps -1
            // whenever field 11 is absent or empty.
            attachmember = -1;
            lifetime = 0.0f;
            offset = Vector3.zero;
            offsetrot = Vector3.zero;
            delay = 0.0f;
        }
    }

    //モーション開始
    public struct tStartMotion
    {
        public int motionnumber;
        public int attachteam;
        public int attachmember;
        public int category;
        public string motionname;
        public float wait;
        public bool is_blow;
        public bool is_frontup;
        public bool is_damagemotion;

        /// <summary>
        /// Called by StartMotionAnalyzer before parsing; the values set here are what a script gets
        /// when it leaves trailing fields out.
        /// </summary>
        public void Reset()
        {
            motionnumber = 0;
            attachteam = 0;
            attachmember = 0;
            category = 0;
            motionname = string.Empty;
            wait = 0.0f;
            is_blow = false;
            is_frontup = false;
            is_damagemotion = false;
        }
    }

    //モーション停止
    public struct tStopMotion
    {
        public int attachteam;

        public void Reset()
        {
            attachteam = 0;
        }
    }

    //ダメージ時間通知
    public struct tPlayUIDamage
    {
        public float delay;

        public void Reset()
        {
            delay = 0.0f;
        }
    }

    //カメラセット開始
    public struct tStartCameraSet
    {
        public string cameraset;
        public float incidence;
        public bool is_all;
        public int team;
        public int member;

        public void Reset()
        {
            cameraset = string.Empty;
            incidence = 0.0f;
            is_all = false;
            // team defaults to -1, so a script that omits the team field produces a value distinct
            // from an explicit team 0.
            team = -1;
            member = 0;
        }
    }

    public struct tCameraShake
    {
        public float intensity;
        public float dec;

        public void Reset()
        {
            intensity = 0.0f;
            dec = 0.0f;
        }
    }

    public struct tPlaySE
    {
        public string sename;
        public bool is_all;
        public float delay;

        public void Reset()
        {
            sename = string.Empty;
            is_all = false;
            delay = 0.0f;
        }
    }

    public struct tMoveEffect
    {
        public string prefabname;
        public float movetime;
        public float lifetime;
        public Vector3 offset;
        public Vector3 offsetrot;
        public string from_attachname;
        public int from_attachteam;
        public string to_attachname;
        public int to_attachteam;
        public float delay;

        public void Reset()
        {
            prefabname = string.Empty;
            movetime = 0.0f;
            lifetime = 0.0f;
            offset = Vector3.zero;
            offsetrot = Vector3.zero;
            from_attachname = string.Empty;
            from_attachteam = 0;
            to_attachname = string.Empty;
            to_attachteam = 0;
            delay = 0;
        }
    }

    //スクリプト実行
    public struct tPlayScript
    {
        public int scriptnumber;

        public void Reset()
        {
            scriptnumber = 0;
        }
    }

    //スケールブラー
    public struct tStartScaleBlur
    {
        public int team;
        public int member;
        public string attachname;
        public float alpha_rate;
        public float blur_offset;
        public float life;
        public Vector3 offset3d;
        public float dec;

        public void Reset()
        {
            team = 0;
            attachname = string.Empty;
            // These non-zero defaults survive whenever the script leaves fields 2, 3 or 8 out or
            // empty.
            alpha_rate = 0.65f;
            blur_offset = 0.0125f;
            life = 0.0f;
            offset3d = Vector3.zero;
            dec = 0.5f;
        }
    }

    //キャラ表示不表示
    public struct tCharacterLiveEnable
    {
        public int team;
        public int member;
        public float delay;
        public int flag;

        public void Reset()
        {
            team = 0;
            member = 0;
            delay = 0.0f;
            flag = 0;
        }
    }

    //キャラ消去
    public struct tCharacterErase
    {
        public int team;
        public int member;

        public void Reset()
        {
            team = 0;
            member = 0;
        }
    }

    //キャラ座標指定
    public struct tCharacterMove
    {
        public int team;
        public int member;
        public Vector3 position;
        public Vector3 rotation;
        public string motion;

        public void Reset()
        {
            team = 0;
            member = 0;
            position = Vector3.zero;
            rotation = Vector3.zero;
            motion = string.Empty;
        }
    }

    //キャラモーション指定解除
    public struct tResetMotion
    {
        public int team;
        public int member;

        public void Reset()
        {
            team = 0;
            member = 0;
        }
    }

    //ターゲットキャラ指定
    public struct tSetFaceTo
    {
        public int team;
        public int member;
        public bool is_faceto;

        public void Reset()
        {
            team = 0;
            member = 0;
            is_faceto = false;
        }
    }

    //プレイヤーエフェクト有効無効
    public struct tEnablePlayerEffect
    {
        public bool enable;

        public void Reset()
        {
            enable = false;
        }
    }

    //キャラクター影の有効無効
    public struct tEnableShadow
    {
        public int team;
        public int member;
        public bool enable;

        public void Reset()
        {
            team = 0;
            member = 0;
            enable = false;
        }
    }

    //キャラクター待機モーション指定解除
    public struct tResetReadyMotion
    {
        public int team;
        public int member;

        public void Reset()
        {
            team = 0;
            member = 0;
        }
    }

};
