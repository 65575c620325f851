/*
 * Describes one stage item. The item is built from a tab-separated data row and carries a small
 * per-save state: found flag, new flags, stock and purchase count. Load fills the definition
 * fields and, on first use, fetches the shared AppData into the static apdat_. Draw, Buy,
 * IsItemUseCharaType and both static lookups read through apdat_, so some Load must have run
 * before they are used. NewGame rebuilds the per-save state from the loaded have_ value, and only
 * that state goes through Serialize and Deserialize. AddStock caps the stock at 999, SubStock
 * floors it at 0, and Buy feeds into AddStock. The two static getters scan the AppData item table
 * once and cache the index they find.
 */
using data;
using java.lang;
using kairo.unity.ui;
using form;
using main;

namespace data {
    
    /// <summary>
    /// 隕ｪ蜩∵ㅇ蜊?
    /// </summary>
    public class StageItemData : BaseData {
        /// <summary>
        /// Effect codes matched against the entries of itemKouka_ by CheckItemKouka; one item can
        /// carry several of them at once.
        /// </summary>
        public const int KOUKATYPE_TAKARABAKO_UP = 0;
        public const int KOUKATYPE_MONEY_UP = 1;
        public const int KOUKATYPE_HP_PERCENT = 2;
        public const int KOUKATYPE_MP_PERCENT = 3;
        public const int KOUKATYPE_HP_KOTEI = 4;
        public const int KOUKATYPE_MP_KOTEI = 5;
        public const int KOUKATYPE_HIGH_TENSION = 6;
        public const int KOUKATYPE_BUNSHIN = 7;
        public const int KOUKATYPE_MUTEKI = 8;
        public const int KOUKATYPE_BOMB = 9;
        public const int KOUKATYPE_DAMAGE = 10;
        public const int KOUKATYPE_ATTACK_UP = 11;
        public const int KOUKATYPE_DEFENCE_UP = 12;
        public const int KOUKATYPE_SPEED_UP = 13;
        public const int KOUKATYPE_HP_UP = 14;
        public const int KOUKATYPE_KAIHI_UP = 15;
        public const int KOUKATYPE_CHIRYOKU_UP = 16;
        public const int KOUKATYPE_INTERVAL_UP = 17;
        public const int KOUKATYPE_HUNBARU = 18;
        public const int KOUKATYPE_CRITICAL_UP = 19;
        public const int KOUKATYPE_PIYOPIYO = 20;
        public const int KOUKATYPE_MP_POINT = 21;
        public const int KOUKATYPE_KOUGEKI_HANI_UP = 22;
        public const int KOUKATYPE_DOKU = 23;
        public const int KOUKATYPE_JYOUTAI_KAIHUKU = 24;
        public const int KOUKATYPE_ZEHHUTYOU_KAIHUKU = 25;
        public const int KOUKATYPE_COMBOGAUGE_KAIHUKU_PERCENT = 26;
        public const int KOUKATYPE_NAKAMA_YOBU = 27;
        public const int KOUKATYPE_FRIEND_YOBU = 28;
        public const int KOUKATYPE_SKILL_RESET = 29;
        public const int KOUKATYPE_NOURYOKU_RESET = 30;

        /// <summary>
        /// Values for type_. Draw and Buy treat TYPE_RESEARCH_POINT specially, and
        /// GetEnemyHpBonusItem only considers TYPE_ENEMY entries.
        /// </summary>
        public const int TYPE_SKILL = 0;
        public const int TYPE_BATTLE_ITEM = 1;
        public const int TYPE_SKILL_OBOERU = 2;
        public const int TYPE_NOURYOKU_OBOERU = 3;
        public const int TYPE_NOURYOKU = 4;
        public const int TYPE_NORMAL = 5;
        public const int TYPE_ENEMY = 6;
        public const int TYPE_RESEARCH_POINT = 7;

        /// <summary>
        /// Bit flags kept in flag_. Each is a distinct power of two, so they can be combined;
        /// NewGame tests FLAG_INIT_FIND to decide the starting found state.
        /// </summary>
        public const int FLAG_INIT_FIND = 1;
        public const int FLAG_ALL_HUMAN = 2;
        public const int FLAG_TO_ENEMY = 4;
        public const int FLAG_UNVISIBLE_ICON = 8;
        public const int FLAG_PURCHASE = 16;
        public const int FLAG_POPUP_HUMAN = 32;
        public const int FLAG_POPUP_ELEMENT = 64;
        public const int FLAG_LIST = 128;

        //找縺｣縺ｦ繧九°
        public const int STATE_UNFINDED = 0;
        /// <summary>
        /// Values for state_. AddStock moves an item to STATE_FINDED, and NewGame resets it to
        /// STATE_UNFINDED unless the init-find flag is set.
        /// </summary>
        public const int STATE_FINDED = 1;

        public const int PURCHASETYPE_MONEY = 0;
        public const int PURCHASETYPE_TICKET = 1;
        public const int PURCHASETYPE_END = 2;

        public const int ITEM_CMB_YELL = 0;
        public const int ITEM_CMB_HUMAN_NUM2 = 1;
        public const int ITEM_CMB_HUMAN_NUM3 = 2;
        public const int ITEM_CMB_HUMAN_NUM4 = 3;
        public const int ITEM_ROBOT_HP_UP = 4;
        public const int ITEM_ROBOT_ATTACK_UP = 5;
        public const int ITEM_ROBOT_DEFENCE_UP = 6;
        public const int ITEM_ROBOT_SPEED_UP = 7;
        public const int ITEM_ROBOT_HIGH_TENSION = 8;
        public const int ITEM_ROBOT_CRITICAL_UP = 9;
        public const int ITEM_ROBOT_KOUGEKI_HINDO_UP = 10;
        public const int ITEM_ROBOT_KOUGEKI_HANI_UP = 11;

        /// <summary>
        /// Lists the six parameter icon indices in order. The constants it names are compile-time
        /// values, so declaring them after the array still yields 0 through 5.
        /// </summary>
        public static readonly int[] ICON_PARAM = { ICON_PARAM_ATTACK, ICON_PARAM_DEFENCE, ICON_PARAM_SPEED, ICON_PARAM_HP, ICON_PARAM_KAIHI, ICON_PARAM_BRAIN };
        public const int ICON_PARAM_ATTACK = 0;
        public const int ICON_PARAM_DEFENCE = 1;
        public const int ICON_PARAM_SPEED = 2;
        public const int ICON_PARAM_HP = 3;
        public const int ICON_PARAM_KAIHI = 4;
        public const int ICON_PARAM_BRAIN = 5;

        public const int ICON_W = 32;
        public const int ICON_H = 32;

        /// <summary>
        /// Shared by every item and set by the first Load call, which fetches the AppData
        /// singleton.
        /// </summary>
        public static main.AppData apdat_;

        //荳ｦ縺ｳ鬆?
        public int sort_;
        //蜷榊燕
        public string name_;
        //縺玖∩
        public int type_;
        //繧｢繧､繧ｳ繝ｳ逡ｪ蜿ｷ
        public int icon_;
        //謖∽ｻ?論邱丈ｻｶ謨ｰ
        public int have_;
        //繝ｬ繝吶Ν陬懈ｭ｣蛟､
        public int level_;
        //雋ｷ縺?婿
        public int purchaseType_;
        //蛟､谿?
        public int price_;
        //蜉ｹ譫懶ｼ亥､ｧ縲?ｰ丞ｊ蟇ｾ蠢懶ｼ?
        public int[] itemKouka_;
        //蜉ｹ譫懊Ρ繝ｼ繝蛟､
        public int value_;
        //蜉ｹ譫懊Δ繝ｼ繧ｷ繝ｧ繝ｳ螟画峩繝輔Ξ繝ｼ繝?
        public int frame_;
        //逋ｺ蜍輔き繧ｦ繝ｳ繝域焚
        public int count_;
        //蜷御ｺ九↑縺ｪ繧を_1
        public int element_;
        //隱ｬ譏取枚
        public string explain_;
        //繝昴ヤ譁?
        public string popup_;
        //逡ｪ蜿ｷ譁?
        public int[] seb_;
        //迚ｹ謚陦檎分蜿ｷ
        public int skill_;
        //閭ｽ蜉帶屏蠖灘錐逡ｪ蜿ｷ
        public int nouryoku_;
        //菴ｿ逕ｨ譎ゅせ繧ｯ繝ｪ繝励ヨ
        public int[][] itemScript_;

        /// <summary>
        /// Per-save fields, the only ones Serialize writes; everything declared above them comes
        /// from Load and is rebuilt from the data row.
        /// </summary>
        public int state_;
        public bool new_;
        public bool purchaseNew_;
        public int stock_;
        public int buyNum_;

        public StageItemData() {
        }

        /// <summary>
        /// The row's position becomes sort_, while id_ comes from the row's own first column.
        /// </summary>
        public StageItemData( int no, string src ) {
            sort_ = no;
            Load( src );
        }

        /// <summary>
        /// Cached indices into AppData.stageItemData_. A value of -1 means no match has been stored
        /// yet, so the next call scans the table again.
        /// </summary>
        static public int _piyopiyo_item_id = -1;
        static public int _enemy_hp_bonus_id = -1;

        //貎ｮ逕堤ｩ榊ｺｦ蛻晄悄蛹悶??
        public void NewGame() {
            // The found state comes from FLAG_INIT_FIND, the stock restarts at the data value
            // have_, and purchaseNew_ is raised; new_ and buyNum_ keep their current values.
            ChangeState( STATE_UNFINDED );
            if ( Check( FLAG_INIT_FIND ) ) {
                ChangeState( STATE_FINDED );
            }
            stock_ = have_;
            purchaseNew_ = true;
        }
        public void ChangeState( int state ) {
            state_ = state;
        }

        //隱ｭ霎ｼ????
        public void Load( string src ) {
            if ( apdat_ == null ) {
                apdat_ = main.AppData.GetInstance();
            }

            // Columns are read strictly in order through the running index i: twenty tab-separated
            // fields from id_ to flag_. A row with fewer columns throws when s is indexed, and
            // inserting a column shifts every field after it.
            int i = 0;
            string[] s = kairo.unity.util.StringUtil.Split( src, "\t" );
            id_ = JInteger.ParseInt( s[i++] );

            name_ = s[i++];
            type_ = JInteger.ParseInt( s[i++] );
            icon_ = JInteger.ParseInt( s[i++] );
            have_ = JInteger.ParseInt( s[i++] );
            level_ = JInteger.ParseInt( s[i++] );
            purchaseType_ = JInteger.ParseInt( s[i++] );
            price_ = JInteger.ParseInt( s[i++] );
            // itemKouka_ and seb_ are parsed as integer lists, and the item script goes through
            // EventData.ReadScript, rather than as single numbers.
            itemKouka_ = main.AppData.GetIntArray( s[i++] );
            value_ = JInteger.ParseInt( s[i++] );
            frame_ = JInteger.ParseInt( s[i++] );
            count_ = JInteger.ParseInt( s[i++] );
            element_ = JInteger.ParseInt( s[i++] );
            explain_ = s[i++];
            popup_ = s[i++];
            seb_ = main.AppData.GetIntArray( s[i++] );
            skill_ = JInteger.ParseInt( s[i++] );
            nouryoku_ = JInteger.ParseInt( s[i++] );
            itemScript_ = EventData.ReadScript( s[i++] );
            flag_ = JInteger.ParseInt( s[i++] );
        }

        //菫晏ｭ?
        public void Serialize( java.io.OutputStream os ) {
            // Writes state_ as one byte, then two booleans, then stock_ and buyNum_ as ints.
            // Deserialize must read in exactly this order, and state_ survives the byte cast only
            // while it stays within -128..127.
            kairo.unity.util.StreamUtil.WriteByte( os, (sbyte)state_ );
            kairo.unity.util.StreamUtil.WriteBoolean( os, new_ );
            kairo.unity.util.StreamUtil.WriteBoolean( os, purchaseNew_ );
            kairo.unity.util.StreamUtil.WriteInt( os, stock_ );
            kairo.unity.util.StreamUtil.WriteInt( os, buyNum_ );
        }

        //隱ｭ霎ｼ???
        public void Deserialize( java.io.InputStream stream ) {
            state_ = kairo.unity.util.StreamUtil.ReadByte( stream );
            new_ = kairo.unity.util.StreamUtil.ReadBoolean( stream );
            purchaseNew_ = kairo.unity.util.StreamUtil.ReadBoolean( stream );
            stock_ = kairo.unity.util.StreamUtil.ReadInt( stream );
            buyNum_ = kairo.unity.util.StreamUtil.ReadInt( stream );
        }

        //蜉ｹ譫懊ち繧､繝怜喧??
        public bool CheckItemKouka( int kouka_type ) {
            // Linear scan that returns true on the first element equal to kouka_type and false for
            // an empty itemKouka_.
            for ( int i = 0; i < itemKouka_.Length; i++ ) {
                if ( itemKouka_[i] == kouka_type ) {
                    return true;
                }
            }
            return false;
        }

        //謖∽ｻ倡ｷ乗焚?∬ｿｽ蜉???
        public int AddStock( int num ) {
            // Any addition marks the item as found. The stock is capped at 999, so 995 plus 10
            // gives 999; a negative num is not floored here.
            ChangeState( STATE_FINDED );
            stock_ += num;
            if ( stock_ > 999 ) {
                stock_ = 999;
            }
            return stock_;
        }

        //謖∽ｻ倡ｷ乗焚?arp侈???
        public int SubStock( int num ) {
            // Floors the stock at 0 instead of letting it go negative: 3 minus 5 gives 0. The
            // found state is left unchanged.
            stock_ -= num;
            if ( stock_ <= 0 ) {
                stock_ = 0;
            }
            return stock_;
        }
        //謖∽ｻ倡ｷ乗焚?ょ先蠕?
        public int GetStock() {
            return stock_;
        }

        //谺｡蠖楢誠蜍?
        public void Draw( Graphics g, float x, float y, int scale = 100, bool element = true ) {

            // Research-point items draw only their own image shifted 8 pixels right and down, and
            // return before any number overlay is drawn.
            if ( type_ == TYPE_RESEARCH_POINT ) {
                apdat_.DrawSebScale2( g, x + 8, y + 8, apdat_.resCom_.seb[176], scale: scale );
                return;
            }
            else {
                // Draws icon frame icon_ from one image set. When element is true and both skill_
                // and element_ are not -1, an element badge is added 8 pixels up and to the left.
                apdat_.DrawSebScale2( g, x, y, apdat_.resCom_.seb[157], icon_, scale: scale );

                //蜆ｪ蜉蟯?
                if ( element && skill_ != -1 && element_ != -1 ) {
                    apdat_.DrawSebScale2( g, x - 12 + 4, y - 12 + 4, apdat_.resCom_.seb[170], element_, scale: scale );
                }
            }

            //蜴滉ｿ｡謗･邯夲ｼ贋ｸ企剞蛟､縺ｯ?托ｼ伜､?
            if ( CheckItemKouka( KOUKATYPE_HP_KOTEI ) || CheckItemKouka( KOUKATYPE_MP_KOTEI ) || CheckItemKouka( KOUKATYPE_BOMB ) ) {
                if ( value_ != 9999 ) {
                    apdat_.DrawNumImage( g, 20, string.Empty, value_, string.Empty, (int)x + 16, (int)y + 18, 0, 2 );
                }
            }

            //謖∽ｻ倥″菴懈?ｼ医き繝ｳ繝槫星迺ｰ蠅?崕??
            if ( CheckItemKouka( KOUKATYPE_COMBOGAUGE_KAIHUKU_PERCENT ) ) {
                apdat_.DrawNumImage( g, 20, string.Empty, value_, main.AppData.NUM_PERCENT, (int)x + 16, (int)y + 18, 0, 2 );
            }
        }

        //雋ｷ縺?窶ｦbuyNum????
        public form.SubForm Buy() {
            return Buy( 1 );
        }
        public form.SubForm Buy( int num ) {
            // buyNum_ counts every purchase, research points included, before the item type is
            // checked.
            buyNum_ = main.AppData.ClampMax( buyNum_ + num, int.MaxValue );

            form.SubForm ss = null;

            // Research-point items run itemScript_ through AppData and return the form it yields
            // without touching the stock. All other items add num to the stock and return null.
            if ( type_ == TYPE_RESEARCH_POINT ) {
                //鬆伜魂繝昴う繝ｳ繝?
                ss = apdat_.ExecuteScript( itemScript_ );
                return ss;
            }

            AddStock( num );

            return ss;
        }

        public bool IsItemUseCharaType( int type ) {
            //譛ｬ菴捺??
            if ( skill_ == -1 ) {
                return true;
            }

            // Otherwise bit number type of that motion's charaTypeFlag_ decides; for example, type
            // 3 tests mask 1 << 3 = 8.
            return kairo.unity.util.BitUtil.Check( apdat_.attackMotionData_[skill_].charaTypeFlag_, 1 << type );
        }

        //謗廟掘謗廟掘繧｢繧､繝?
        static public StageItemData GetPiyopiyoItem() {
            // On the first call, scans for the first entry whose effects include
            // KOUKATYPE_PIYOPIYO and caches its index; later calls return that entry directly. The
            // loop length comes from the local instance while entries are read through apdat_, so
            // a Load must already have set apdat_.
            if ( _piyopiyo_item_id == -1 ) {
                AppData apdat = AppData.GetInstance();
                for ( int i = 0; i < apdat.stageItemData_.Length; i++ ) {
                    //謗廟掘謗廟掘隕ｪ蜩∽ｽｿ逕ｨ譎らｨｮ蛻･邨瑚ｪ?
                    if ( apdat_.stageItemData_[i].CheckItemKouka( KOUKATYPE_PIYOPIYO ) ) {
                        _piyopiyo_item_id = i;
                        break;
                    }
                }
            }
            return apdat_.stageItemData_[_piyopiyo_item_id];
        }
        //謨ｵHP蠅玲ｸ幄｡ｨ遉ｺ蠖ｱ蜩具ｼ域怙謦??ｼ?
        static public StageItemData GetEnemyHpBonusItem() {
            // Works like GetPiyopiyoItem, but null slots and items whose type_ is not TYPE_ENEMY
            // are skipped before testing for KOUKATYPE_HP_UP.
            if ( _enemy_hp_bonus_id == -1 ) {
                AppData apdat = AppData.GetInstance();
                for ( int i = 0; i < apdat.stageItemData_.Length; i++ ) {
                    if ( apdat_.stageItemData_[i] == null ) {
                        continue;
                    }
                    if ( apdat_.stageItemData_[i].type_ != TYPE_ENEMY ) {
                        continue;
                    }
                    //謗廟掘謗廟掘隕ｪ蜩∽ｽｿ逕ｨ譎らｨｮ蛻･邨瑚ｪ?
                    if ( apdat_.stageItemData_[i].CheckItemKouka( KOUKATYPE_HP_UP ) ) {
                        _enemy_hp_bonus_id = i;
                        break;
                    }
                }
            }
            return apdat_.stageItemData_[_enemy_hp_bonus_id];
        }
    }
}
