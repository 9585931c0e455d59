/*
 * Switches a character model's costume by activating or deactivating its named child parts. Awake
 * loads per-costume flag records from a text asset and makes skinned meshes keep updating
 * offscreen. ApplyModel picks the record matching CurrentCostume and the current character, then
 * shows each part in Obj_Parts whose bit is set. SetVisible hides every listed part or re-applies
 * the costume, and the hair flip toggles one part on its own. Parts are found through
 * ModelJointData, fetched and initialised on first use.
 */
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

[RequireComponent( typeof( ModelJointData ) )]
public class CostumeChange : MonoBehaviour
{
    const string datapath = "Data/CostumeFlag";

    CostumeList _CostumeList;

    ModelJointData _JointData;

    /// <summary>
    /// Index into Obj_Parts of the part the hair flip toggles; 21 is "ha0102".
    /// </summary>
    const int FilpHairNo = 21;

    [System.Serializable]
    public struct CostumeFlagData
    {
        public CostumeNo No;
        /// <summary>
        /// Character mask tested with 1 &lt;&lt; character number; for example 3 matches characters
        /// 0 and 1.
        /// </summary>
        public int TargetChara;
        /// <summary>
        /// Bit i shows Obj_Parts[i]; for example 0x41 shows only bo0100 (bit 0) and do0000 (bit 6).
        /// </summary>
        public int VisibleFlag;

        public bool hasDispFlag( int bit )
        {
            return ( ( VisibleFlag & ( 1 << bit ) ) != 0 );
        }

        public bool IsValidCharacter( int chara )
        {
            return ( ( TargetChara & ( 1 << chara ) ) != 0 );
        }


        static public CostumeFlagData NewData( CostumeNo no )
        {
            return new CostumeFlagData { No = no };
        }


    }


    [System.Serializable]
    public class CostumeList
    {
        public CostumeFlagData[] List =
        {
            CostumeFlagData.NewData( CostumeNo.h_01 ),
            CostumeFlagData.NewData( CostumeNo.h_02 ),
            CostumeFlagData.NewData( CostumeNo.h_03 ),
            CostumeFlagData.NewData( CostumeNo.h_04 ),
            CostumeFlagData.NewData( CostumeNo.h_05 ),
            CostumeFlagData.NewData( CostumeNo.h_06 ),
            CostumeFlagData.NewData( CostumeNo.h_07 ),
            CostumeFlagData.NewData( CostumeNo.h_08 ),
            CostumeFlagData.NewData( CostumeNo.h_09 ),
            CostumeFlagData.NewData( CostumeNo.h_10 ),
            CostumeFlagData.NewData( CostumeNo.h_11 ),
            CostumeFlagData.NewData( CostumeNo.h_12 ),
            CostumeFlagData.NewData( CostumeNo.h_13 ),
        };
    }

    public enum CostumeNo
    {
        h_01,
        h_02,
        h_03,
        h_04,
        h_05,
        h_06,
        h_07,
        h_08,
        h_09,
        h_10,
        h_11,
        h_12,
        h_13,
    };

    /// <summary>
    /// Each flag equals 1 &lt;&lt; its index in Obj_Parts, from bo0100 at bit 0 to lh0100 at bit
    /// 25; ApplyModel tests bits by index, not through this enum.
    /// </summary>
    [System.Flags]
    public enum PartsType
    {
        bo0100 = 0x00000001,
        bo0101 = 0x00000002,
        bo0102 = 0x00000004,
        bo0103 = 0x00000008,
        bo0104 = 0x00000010,
        bo0200 = 0x00000020,
        do0000 = 0x00000040,
        do0001 = 0x00000080,
        do0002 = 0x00000100,
        do0003 = 0x00000200,
        do0004 = 0x00000400,
        do0005 = 0x00000800,
        do0006 = 0x00001000,
        do0100 = 0x00002000,
        do0101 = 0x00004000,
        do0200 = 0x00008000,
        do0300 = 0x00010000,
        do0301 = 0x00020000,
        do0302 = 0x00040000,
        ha0100 = 0x00080000,
        ha0101 = 0x00100000,
        ha0102 = 0x00200000,
        he0100 = 0x00400000,
        he0300 = 0x00800000,
        rh0100 = 0x01000000,
        lh0100 = 0x02000000,
    }

    [System.Flags]
    public enum CharaType
    {
        haruto = 0,
        aoi = 1,
    };

    /// <summary>
    /// Order matters: index i is both the name looked up in ModelJointData and the VisibleFlag bit
    /// that controls that part.
    /// </summary>
    public static readonly string[] Obj_Parts = {
            "bo0100",
            "bo0101",
            "bo0102",
            "bo0103",
            "bo0104",
            "bo0200",

            "do0000",
            "do0001",
            "do0002",
            "do0003",
            "do0004",
            "do0005",
            "do0006",
            "do0100",
            "do0101",
            "do0200",
            "do0300",
            "do0301",
            "do0302",

            "ha0100",
            "ha0101",
            "ha0102",

            "he0100",
            "he0300",

            "rh0100",
            "lh0100",
        };

    public static readonly string[] _Chara = { "hm101" , "hm102" };

    public static readonly string[] _Body = { "hm001" , "hm002" };

    /// <summary>
    /// While false, ApplyModel returns at once, so a costume set while hidden only updates
    /// CurrentCostume and appears when SetVisible(true) re-applies it.
    /// </summary>
    public bool IsVisible
    {
        get;
        private set;
    }

    public CostumeNo CurrentCostume
    {
        get;
        private set;
    }

    public bool IsFlipHair
    {
        get;
        private set;
    }



    private void Awake()
    {
        IsVisible = true;
        LoadResource();
        SetCullingOff();
    }

    public void LoadResource()
    {
        _CostumeList = TextAssetUtility.OpenAsset<CostumeList>( datapath );
    }

    public void ApplyModel( CostumeNo no )
    {
        CurrentCostume = no;
        ApplyModel();
    }

    /// <summary>
    /// Parts missing from the model are skipped; if no record fits both costume and character,
    /// every part keeps its current state.
    /// </summary>
    public void ApplyModel()
    {
        if ( IsVisible == false )
        {
            return;
        }

        if ( GetJointData() == false )
        {
            return;
        }

        var setting = new CostumeFlagData();
        // With CharacterNoNow equal to 1, only records whose TargetChara has bit 1 (value 2)
        // qualify.
        bool bret = FindData( CurrentCostume , (int)Singleton<MainSystem>.Ins.CharacterNoNow , ref setting );
        if ( bret == false )
        {
            return;
        }

        for ( int i = 0 ; i < Obj_Parts.Length ; i++ )
        {
            Transform p = _JointData.getParts( Obj_Parts[i] );
            if ( p == null )
            {
                continue;
            }

            // Every listed part, including the hair-flip part, is set from the record, overriding
            // earlier FilpHair or PartsDispSwitch changes.
            p.gameObject.SetActive( setting.hasDispFlag( i ) );
        }


    }


    /// <summary>
    /// The cast is unchecked; a number with no matching record leaves the parts unchanged.
    /// </summary>
    public void ApplyModel( int no )
    {
        CurrentCostume = (CostumeNo)no;
        ApplyModel();
    }

    public void ApplyModel( string no )
    {
        // Names for which HasValue is false are ignored; others are parsed as CostumeNo member
        // names such as "h_03".
        if ( no.HasValue() == false )
        {
            return;
        }
        CurrentCostume = Utility.ParseEnum<CostumeNo>( no );
        ApplyModel();
    }
    public void FilpHair( bool flag )
    {
        IsFlipHair = flag;
        _FilpHair();
    }

    public void FilpHair()
    {

        IsFlipHair = IsFlipHair ? false : true;
        _FilpHair();
    }

    /// <summary>
    /// Sets one part by name outside the costume flags; a later ApplyModel or SetVisible(false)
    /// resets it if the name is in Obj_Parts.
    /// </summary>
    public void PartsDispSwitch( string modelname , bool flag )
    {
        if ( _JointData == null )
        {
            _JointData = GetComponent<ModelJointData>();
            if ( _JointData == null )
            {
                return;
            }

            _JointData.Init();
        }


        Transform t = _JointData.getParts( modelname );
        if ( t == null )
        {
            return;
        }

        t.gameObject.SetActive( flag );
    }

    /// <summary>
    /// Does nothing without ModelJointData or when the state is unchanged. Hiding deactivates every
    /// listed part; showing re-runs ApplyModel, which restores only what the current record allows.
    /// </summary>
    public void SetVisible( bool isVisible )
    {
        if ( GetJointData() == false )
        {
            return;
        }
 
        if ( IsVisible == isVisible )
        {
            return;
        }

        IsVisible = isVisible;

        if ( IsVisible == false )
        {
            for ( int i = 0 ; i < Obj_Parts.Length ; i++ )
            {
                Transform p = _JointData.getParts( Obj_Parts[i] );
                if ( p == null )
                {
                    continue;
                }           
                p.gameObject.SetActive( false );                
            }
        }
        else
        {
            ApplyModel();
        }




    }

    void _FilpHair()
    {


        if ( _JointData == null )
        {
            _JointData = GetComponent<ModelJointData>();
            if ( _JointData == null )
            {
                return;
            }

            _JointData.Init();
        }

        Transform t = _JointData.getParts( Obj_Parts[FilpHairNo] );

        if ( t == null )
        {
            return;
        }

        t.gameObject.SetActive( IsFlipHair );




    }

    /// <summary>
    /// Fetches ModelJointData once, calling its Init on that first fetch; returns false only when
    /// the component is absent.
    /// </summary>
    bool GetJointData()
    {
        if ( _JointData == null )
        {
            _JointData = GetComponent<ModelJointData>();
            if ( _JointData == null )
            {
                return false;
            }

            _JointData.Init();
        }
        return true;
    }

    /// <summary>
    /// Returns the first record in list order matching both costume and character, so later
    /// duplicates are never used; findresult is untouched when nothing matches.
    /// </summary>
    bool FindData( CostumeNo No , int Charactor , ref CostumeFlagData findresult )
    {
        foreach ( var F in _CostumeList.List )
        {
            if ( F.No != No )
            {
                continue;
            }

            if ( F.IsValidCharacter( Charactor ) == false )
            {
                continue;
            }

            findresult = F;
            return true;
        }

        return false;
    }

    void SetCullingOff()
    {
        // Passing true includes inactive children, so parts hidden at Awake also get
        // updateWhenOffscreen and keep updating when off camera.
        var rends = GetComponentsInChildren<SkinnedMeshRenderer>( true );

        foreach ( var L in rends )
        {
            L.updateWhenOffscreen = true;
        }

    }

}
