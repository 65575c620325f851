/*
 * Defines one record whose goal is a target number compared against counters in the save data.
 * Each record is loaded from a tab-separated row. GetTermValue derives the target from valueInit_
 * plus a growth term driven by the persisted count_. IsTassei compares the matching save counter
 * or cleared-map count against that target. GetGenzaiText and GetTermText format the current and
 * target numbers with the TEXT_UNIT templates. ChangeDate clears count_ for daily records so that
 * they can be reached again. Only count_ and enableWeekly_ are saved.
 */
using data;
using java.lang;
using form;
using main;

namespace data {
    
    /// <summary>
    /// 螳溽ｸｾ諠??
    /// </summary>
    public class ZissekiData : BaseData {

        public static main.AppData apdat_;

        /// <summary>
        /// Text templates indexed by id_, or by subtype_ for TYPE_WEEKLY; the ten entries limit
        /// those indices to 0..9.
        /// </summary>
        public static readonly string[] TEXT_UNIT = { "<0>日", "<0>个", "<0>个", "<0>个", "<0>个", "<0>个", "<0>个", "<0>个", "<0>个", "<0>个" };

        /// <summary>
        /// Display names indexed by type_, one for each TYPE_ constant in the same order.
        /// </summary>
        public static readonly string[] TYPE_NAME = { "普通", "每日", "期间限定" };

        public const int TYPE_NORMAL = 0;
        public const int TYPE_DAILY = 1;
        public const int TYPE_WEEKLY = 2;

        public const int POINTTYPE_TICKET = 0;
        public const int POINTTYPE_RESEARCH_POINT = 1;
        public const int POINTTYPE_SCRIPT = 2;

        /// <summary>
        /// Ids with built-in progress sources. IsTassei and GetGenzaiText test these before looking
        /// at type_, so a record with one of these ids uses its fixed counter whatever its type.
        /// </summary>
        public const int ID_LOGIN = 0;
        public const int ID_ENEMY = 1;
        public const int ID_STAGE = 2;
        public const int ID_STAGE_HARD = 3;
        public const int ID_STAGE_VERY_HARD = 4;
        public const int ID_STAGE_SPECIAL = 5;
        public const int ID_ENEMY_ELEMENT0 = 6;
        public const int ID_ENEMY_ELEMENT1 = 7;
        public const int ID_ENEMY_ELEMENT2 = 8;
        public const int ID_ENEMY_ELEMENT3 = 9;

        public const int FLAG_INIT = 1;

        //荳ｦ縺ｳ鬆?
        public int sort_;

        //蜷榊燕
        public string name_;

        //菴ｿ逕ｨ隕冗ｴ?
        //騾壼ｸｸ譎ょ芦謌先ｼ モ20790;讎りｪｬ霄ｫ蜈ｱ譛蟷ｴ?
        //豈取律譎ょ芦謌先ｼ モ21033;讎りｪｬ豈取律蟄ｦ譫鮟?
        //譛滄俣髞仙ｮ壹か譎ょ芦謌先ｼ モ21957;讎りｪｬ譛滄俣髞仙ｮ壽ｾ√?ｮ蜉荵?
        public int type_;

        /// <summary>
        /// For TYPE_WEEKLY records, selects the template and the save counter; only subtypes 1 and
        /// 6 through 9 have counters.
        /// </summary>
        public int subtype_;

        //??
        public int[][] termScript_;

        //蛯吝精蛻晄悄蛟､??
        public int valueInit_;

        //蛯吝精??
        public int valueAdd_;

        //蛯吝精譛?蟆丞､??
        public int valueMax_;

        //謖∵腸諤ｧ
        public int pointType_;

        //蝣ｱ謚??
        public int[][] execScript_;

        //謖∵腸諤ｧ
        public int point_;

        //逋ｼ蜍募屓謨ｰ??
        public int count_;

        //豈取律蜿ら･?
        public bool enableWeekly_;

        public ZissekiData() {
        }

        public ZissekiData( int no, string src ) {
            sort_ = no;
            Load( src );
        }

        //蟆剰ｦ丞炎????
        public void Serialize( java.io.OutputStream os ) {
            // Writes count_ as a short, then enableWeekly_. Deserialize reads in the same order,
            // and count_ round-trips only within the short range.
            kairo.unity.util.StreamUtil.WriteShort( os, (short)count_ );
            kairo.unity.util.StreamUtil.WriteBoolean( os, enableWeekly_ );
        }

        //隱ｭ霎ｼ???
        public void Deserialize( java.io.InputStream stream ) {
            count_ = kairo.unity.util.StreamUtil.ReadShort( stream );
            enableWeekly_ = kairo.unity.util.StreamUtil.ReadBoolean( stream );
        }

        //貎ｮ逕堤ｩ榊ｺｦ蛻晄悄蛹悶??
        public void NewGame() {
        }

        //隱ｭ霎ｼ????
        public void Load( string src ) {
            if ( apdat_ == null ) {
                apdat_ = main.AppData.GetInstance();
            }

            // Twelve positional columns: id, name, type, subtype, condition script, the three
            // value parameters, point type, point, exec script and flag. Fewer fields throws when
            // s is indexed.
            int i = 0;
            string[] s = kairo.unity.util.StringUtil.Split( src, "\t" );

            id_ = JInteger.ParseInt( s[i++] );
            name_ = s[i++];
            type_ = JInteger.ParseInt( s[i++] );
            subtype_ = JInteger.ParseInt( s[i++] );
            termScript_ = EventData.ReadScript( s[i++] );
            valueInit_ = JInteger.ParseInt( s[i++] );
            valueAdd_ = JInteger.ParseInt( s[i++] );
            valueMax_ = JInteger.ParseInt( s[i++] );
            pointType_ = JInteger.ParseInt( s[i++] );
            point_ = JInteger.ParseInt( s[i++] );
            execScript_ = EventData.ReadScript( s[i++] );

            flag_ = JInteger.ParseInt( s[i++] );
        }

        //識??
        public int GetTermValue() {
            // For daily and weekly records the growth is 0, so the target stays valueInit_; normal
            // records raise it as count_ grows.
            return valueInit_ + GetAddValue( count_ );
        }

        //蛯吝精蛟､蜿門ｾ?
        public int GetAddValue( int count ) {
            if ( type_ == TYPE_DAILY ) {
                return 0;
            }
            else if ( type_ == TYPE_WEEKLY ) {
                return 0;
            }

            // With a cap (valueMax_ not -1), the growth is the sum of step sizes (i+1)*valueAdd_
            // for each earlier count, each passed through ClampMax with valueMax_. For example,
            // valueAdd_ 5 and count 3 feed 5, 10 and 15 into that sum.
            if ( valueMax_ != -1 ) {
                //轤ｹ蜣翫??
                int val = 0;
                for ( int i = 0; i < count; i++ ) {
                    int t = AppData.ClampMax( ( i + 1 ) * valueAdd_, valueMax_ );
                    val += t;
                }
                return val;
            }

            // Without a cap the growth is linear: count 3 and valueAdd_ 5 give 15 before ClampMax
            // against int.MaxValue.
            return AppData.ClampMax( count * valueAdd_, int.MaxValue );
        }

        public string GetName() {
            return name_;
        }

        //迴ｾ蝨ｨ蛟､
        //??
        public string GetTermText() {
            //譚｡莉ｶ縺憺㍾隍?
            if ( type_ == TYPE_WEEKLY ) {
                // Weekly records choose the template by subtype_ and all others by id_; either
                // index must fall within TEXT_UNIT's ten entries.
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[subtype_], JString.ValueOf( GetTermValue() ) );
            }
            return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( GetTermValue() ) );

        }

        //迴ｾ蝨ｨ蛟､
        public string GetGenzaiText() {

            //ID繝ｦ繝九?ｼ繧ｯ謖?螳壽凾縺ｯ蝗ｺ螳壻ｿ晉?｡蛟､
            if ( id_ == ZissekiData.ID_LOGIN ) {
                // Login progress comes from the long counter save_.lngs[4]. The other fixed ids
                // below read cleared-map counts or save_.ints entries, matching IsTassei branch
                // for branch.
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( (long)apdat_.save_.lngs[4] ) );
            }
            else if ( id_ == ZissekiData.ID_STAGE ) {
                // Counts maps with clear_ set, skipping null slots; the hard and very hard
                // branches count clearHard_ and clearVeryHard_ in the same way.
                int count = 0;
                for ( int i = 0; i < apdat_.mapData_.Length; i++ ) {
                    if ( apdat_.mapData_[i] == null ) {
                        continue;
                    }
                    if ( apdat_.mapData_[i].clear_ ) {
                        count++;
                    }
                }
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( count ) );
            }else if (id_ == ZissekiData.ID_STAGE_HARD) {
                int count = 0;
                for ( int i = 0; i < apdat_.mapData_.Length; i++ ) {
                    if ( apdat_.mapData_[i] == null ) {
                        continue;
                    }
                    if ( apdat_.mapData_[i].clearHard_ ) {
                        count++;
                    }
                }
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( count ) );
            }else if (id_ == ZissekiData.ID_STAGE_VERY_HARD) {
                int count = 0;
                for ( int i = 0; i < apdat_.mapData_.Length; i++ ) {
                    if ( apdat_.mapData_[i] == null ) {
                        continue;
                    }
                    if ( apdat_.mapData_[i].clearVeryHard_ ) {
                        count++;
                    }
                }
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( count ) );
            }else if ( id_ == ZissekiData.ID_ENEMY ) {
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( (int)apdat_.save_.ints[49] ) );
            }else if ( id_ == ZissekiData.ID_STAGE_SPECIAL) {
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( (int)apdat_.save_.ints[52] ) );
            }else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT0 ) {
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( (int)apdat_.save_.ints[53] ) );
            }else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT1) {
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( (int)apdat_.save_.ints[54] ) );
            }else if (id_ == ZissekiData.ID_ENEMY_ELEMENT2) {
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( (int)apdat_.save_.ints[55] ) );
            }else if (id_ == ZissekiData.ID_ENEMY_ELEMENT3) {
                return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[id_], JString.ValueOf( (int)apdat_.save_.ints[56] ) );
            }

            //譚｡莉ｶ縺瑚､?謨ｰ縺ゅｋ蝣ｴ蜷医?ｯ陦ｨ遉ｺ蛟､縺後↑縺ｪ縺?
            if ( type_ == TYPE_WEEKLY ) {
                //繧ｹ繧ｺ繝?ｼ?ｼ茨｢懈と繝快掘譚｡莉ｶ縺?1縺､縺ｧ縺ｪ縺?
                if ( subtype_ == 1 ) {
                    // Weekly subtypes 1, 6, 7, 8 and 9 read save_.ints[71] through [75], in that
                    // order.
                    return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[subtype_], JString.ValueOf( (int)apdat_.save_.ints[71] ) );
                }
                else if (subtype_ == 6) {
                    return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[subtype_], JString.ValueOf( (int)apdat_.save_.ints[72] ) );
                }
                else if ( subtype_ == 7) {
                    return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[subtype_], JString.ValueOf( (int)apdat_.save_.ints[73] ) );
                }
                else if ( subtype_ == 8) {
                    return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[subtype_], JString.ValueOf( (int)apdat_.save_.ints[74] ) );
                }
                else if ( subtype_ == 9) {
                    return kairo.unity.util.StringUtil.Replace( TEXT_UNIT[subtype_], JString.ValueOf( (int)apdat_.save_.ints[75] ) );
                }
            }

            // Any other combination of id and type has no current value and yields null, which
            // callers must handle.
            return null;
        }

        //驕疲・蛻､螳夲ｼ?eckされます:放
        //逕伜宛??
        public bool IsTassei() {

            //毎日・期間限定は受け取った期間 (count_) にはもう達成しない
            if ( type_ != TYPE_NORMAL && count_ > 0 ) {
                // Normal records are not blocked here; their target instead rises with count_
                // through GetTermValue.
                return false;
            }

            if ( id_ == ZissekiData.ID_LOGIN ) {
                // Each fixed id compares its progress source with the target, and an equal value
                // counts as reached.
                return ( (long)apdat_.save_.lngs[4] ) >= ( GetTermValue() );
            }
            else if ( id_ == ZissekiData.ID_STAGE ) {
                int count = 0;
                for ( int i = 0; i < apdat_.mapData_.Length; i++ ) {
                    if ( apdat_.mapData_[i] == null ) {
                        continue;
                    }
                    if ( apdat_.mapData_[i].clear_ ) {
                        count++;
                    }
                }
                return count >= GetTermValue();
            }
            else if ( id_ == ZissekiData.ID_STAGE_HARD ) {
                int count = 0;
                for ( int i = 0; i < apdat_.mapData_.Length; i++ ) {
                    if ( apdat_.mapData_[i] == null ) {
                        continue;
                    }
                    if ( apdat_.mapData_[i].clearHard_ ) {
                        count++;
                    }
                }
                return count >= GetTermValue();
            }
            else if ( id_ == ZissekiData.ID_STAGE_VERY_HARD ) {
                int count = 0;
                for ( int i = 0; i < apdat_.mapData_.Length; i++ ) {
                    if ( apdat_.mapData_[i] == null ) {
                        continue;
                    }
                    if ( apdat_.mapData_[i].clearVeryHard_ ) {
                        count++;
                    }
                }
                return count >= GetTermValue();
            }else if ( id_ == ZissekiData.ID_ENEMY ) {
                return ( (int)apdat_.save_.ints[49] ) >= ( GetTermValue() );
            }else if (id_ == ZissekiData.ID_STAGE_SPECIAL) {
                return ( (int)apdat_.save_.ints[52] ) >= ( GetTermValue() );
            } else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT0 ) {
                return ( (int)apdat_.save_.ints[53] ) >= ( GetTermValue() );
            }else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT1 ) {
                return ( (int)apdat_.save_.ints[54] ) >= ( GetTermValue() );
            }else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT2 ) {
                return ( (int)apdat_.save_.ints[55] ) >= ( GetTermValue() );
            } else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT3 ) {
                return ( (int)apdat_.save_.ints[56] ) >= ( GetTermValue() );
            }

            //蜑肴署譚｡莉ｶ蛻?蟯?
            if ( type_ == TYPE_WEEKLY ) {
                //繝｡繧､繝ｳ蜃ｦ逅?
                if ( !apdat_.CheckTermScript( termScript_, null ) ) {
                    return false;
                }

                //譚｡莉ｶ陦ｨ遉ｺ蛻､螳?
                if ( subtype_ == 1 ) {
                    return (int)apdat_.save_.ints[71] >= ( GetTermValue() );
                }
                else if ( subtype_ == 6 ) {
                    return (int)apdat_.save_.ints[72] >= ( GetTermValue() );
                }
                else if ( subtype_ == 7 ) {
                    return (int)apdat_.save_.ints[73] >= ( GetTermValue() );
                }
                else if ( subtype_ == 8 ) {
                    return (int)apdat_.save_.ints[74] >= ( GetTermValue() );
                }
                else if ( subtype_ == 9 ) {
                    return (int)apdat_.save_.ints[75] >= ( GetTermValue() );
                }
            }

            // Records that match no branch are never reached.
            return false;
        }

        public void ChangeDate() {
            // Only daily records react. count_ is cleared first, so the IsTassei calls below are
            // not stopped by its count_ > 0 guard. For ids 5 through 9, the matching save counter
            // is zeroed only when it already meets the target, so unreached progress carries into
            // the next day.
            if ( type_ == TYPE_DAILY ) {
                count_ = 0;

                //譌･萓帷伜ｸｰ閧ｽ讒偵∞陦?ｴ茨ｽｩ???
                if ( id_ == ZissekiData.ID_STAGE_SPECIAL ) {
                    if ( IsTassei() ) {
                        apdat_.save_.ints[52] = 0;
                    }
                }else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT0 ) {
                    if ( IsTassei() ) {
                        apdat_.save_.ints[53] = 0;
                    }
                }else if (id_ == ZissekiData.ID_ENEMY_ELEMENT1) {
                    if ( IsTassei() ) {
                        apdat_.save_.ints[54] = 0;
                    }
                }else if ( id_ == ZissekiData.ID_ENEMY_ELEMENT2 ) {
                    if ( IsTassei() ) {
                        apdat_.save_.ints[55] = 0;
                    }
                }else if (id_ == ZissekiData.ID_ENEMY_ELEMENT3) {
                    if ( IsTassei() ) {
                        apdat_.save_.ints[56] = 0;
                    }
                }
            }
        }
    }
}
