/*
 * Describes one attack motion as a row of game data: the numbered constructor records its number
 * as sort_ and parses a tab-separated line into the public fields, and the flag helpers test bits
 * of flag_ inherited from BaseData. The constant groups give the known values for type_,
 * balletType_, balletMoveStyle_, hitDirType_, hitTargetType_, damageType_ and flag_. The static
 * apdat_ is shared by every instance and filled on the first Load.
 */
using System;
using java.io;
using main;
using kairo.unity.util;
using java.lang;
using UnityEngine;
using kairo.util;
using kairo.unity.math;

namespace data
{
	public class AttackMotionData:BaseData
	{
		public const int HITDIRTYPE_SIDE=0;
		public const int HITDIRTYPE_BOTH=1;		
		
		public const int TYPE_NORMAL = 0;
		public const int TYPE_MOVING = 1;
		public const int TYPE_BALLET = 2;
		public const int TYPE_JUMP = 3;
		public const int TYPE_ITEM = 5;
		public const int TYPE_KYUU_KOUKA = 6;
		public const int TYPE_SPECIAL_BALLET = 8;
		
		public const int BALLETTYPE_NORMAL = 0;
		public const int BALLETTYPE_BOMB   = 1;
		public const int BALLETTYPE_FIRE   = 2;
		public const int BALLETTYPE_OTYA   = 3;
		public const int BALLETTYPE_ELEMENT   = 4;
		public const int BALLETTYPE_NONE   = 5;
		public const int BALLETTYPE_GROUND   = 7;
		
		public const int BALLETMOVESTYLE_STRAIGHT = 0;
		public const int BALLETMOVESTYLE_YAMANARI = 1;
		public const int BALLETMOVESTYLE_UEKARA = 2;
		public const int BALLETMOVESTYLE_NONE = 3;
		public const int BALLETMOVESTYLE_FRAME = 4;
		
		
		/// <summary>
		/// Each flag is a separate bit, so several can be set together in flag_; for example a
		/// flag_ of 0x18 makes both IsSkill and IsRare true.
		/// </summary>
		public const int FLAG_INIT_FIND = 0x1;
		public const int FLAG_UNVISIBLE_FUKIDASHI = 0x2;
		public const int FLAG_NAGERU = 0x4;
		public const int FLAG_SKILL = 0x8;
		public const int FLAG_TAKARABAKO = 0x10;
		
		public const int HIT_TARGET_TYPE_NONE = 0;
		public const int HIT_TARGET_TYPE_ONE = 1;
		public const int HIT_TARGET_TYPE_RANGE = 2;

		public const int DAMAGETYPE_POWER = 0;
		public const int DAMAGETYPE_BRAIN = 1;

		public const int ID_TOBU_PANCH = 8;

		public static AppData apdat_;
		
		public int sort_ = 0;
		public String name_;
		public int group_;
		public int type_;
		public int seb_;
		public int icon_;
		public int star_;
		public int mp_;
		public int damageType_;
		public int value_;
		public int frame_;
		public int count_;
		
		public int hitDirType_;
		public int hitTargetType_;
		public int hitAddCellNum_;
		public int balletType_;
		
		public int balletMoveStyle_;
		public float balletSpeed_;
		public int balletCellNum_;
		
		public int item_;
		public int loopNumHyouzi_;
		public int loopNum_;
		public int loopStartFrame_;
		public int loopFrameNum_;
		public int loopResumeFrame_;
		public String explain_;
		public int charaTypeFlag_;
		

		public AttackMotionData(){
			
		}
		/// <summary>
		/// sort_ keeps the caller's number, while id_ comes from the first column of src, so the
		/// two can differ.
		/// </summary>
		public AttackMotionData(int no, string src){
			sort_ = no;
			Load(src);
		}
		
		public void NewGame(){	
		}


	    /// <summary>
	    /// Reads 28 columns in fixed order, from id_ at index 0 to flag_ at index 27; a line with
	    /// fewer columns throws IndexOutOfRangeException partway, leaving earlier fields already
	    /// set, and columns past the 28th are ignored.
	    /// </summary>
	    public void Load(String src) {
	    	// AppData.GetInstance() is called only while apdat_ is still null, so later loads
	    	// reuse the first result.
	    	if(apdat_ == null)apdat_ = AppData.GetInstance();
	        int i = 0;
	        string[] vals = StringUtil.Split(src,"\t");

	        id_					= JInteger.ParseInt(vals[i++]);
	        // name_ and explain_ are stored as the raw column text; every other column goes
	        // through integer parsing except balletSpeed_, which is parsed as a float.
	        name_				= (vals[i++]);
	        group_				= JInteger.ParseInt(vals[i++]);
	        type_				= JInteger.ParseInt(vals[i++]);
	        seb_				= JInteger.ParseInt(vals[i++]);
	        icon_				= JInteger.ParseInt(vals[i++]);
	        star_				= JInteger.ParseInt(vals[i++]);
	        mp_					= JInteger.ParseInt(vals[i++]);
	        damageType_			= JInteger.ParseInt(vals[i++]);
	        value_				= JInteger.ParseInt(vals[i++]);
	        frame_				= JInteger.ParseInt(vals[i++]);
	        count_				= JInteger.ParseInt(vals[i++]);

	        hitDirType_			= JInteger.ParseInt(vals[i++]);
	        hitTargetType_		= JInteger.ParseInt(vals[i++]);
	        hitAddCellNum_		= JInteger.ParseInt(vals[i++]);
	        balletType_			= JInteger.ParseInt(vals[i++]);
	        
			balletMoveStyle_	= JInteger.ParseInt(vals[i++]);
			balletSpeed_		= JFloat.ParseFloat(vals[i++]);
			balletCellNum_		= JInteger.ParseInt(vals[i++]);

			item_				= JInteger.ParseInt(vals[i++]);
			loopNumHyouzi_		= JInteger.ParseInt(vals[i++]);
			loopNum_			= JInteger.ParseInt(vals[i++]);
			loopStartFrame_		= JInteger.ParseInt(vals[i++]);
	        loopFrameNum_		= JInteger.ParseInt(vals[i++]);
	        loopResumeFrame_    = JInteger.ParseInt(vals[i++]);
	        explain_			= vals[i++];
	        charaTypeFlag_      = JInteger.ParseInt(vals[i++]);
	        flag_ = JInteger.ParseInt(vals[i++]);
	    }

	    public void Serialize(OutputStream os) {
	    }

	    public void Deserialize(InputStream stream) {
	    

		}

		public int GetValue(){
			return value_;
		}
		public int GetFrame(){
			return frame_;
		}
	    public int GetCount() {
	        return count_;
    	}

	    public bool IsSkill() {
	        return Check(FLAG_SKILL);
	    }

		public bool IsRare(){
			return Check(FLAG_TAKARABAKO);
		}
	}	
}
