/*
 * Holds one text entry loaded from a tab-separated row: its explanation text, find and finish
 * condition scripts, and a flag. It also keeps a per-save state_ that NewGame resets to
 * STATE_UNFINDED. Only state_ is persisted: Serialize writes it as a short and Deserialize reads
 * it back the same way, so the two must stay paired.
 */
using data;
using kairo.unity.ui;
using form;
using main;

namespace data {

    public class YuudouTextData : BaseData {

        //縲瑚ｪｭ譖ｸ??
        public const int STATE_UNFINDED = 0;
        /// <summary>
        /// Values for state_, progressing from unfound to found to finished; within this class only
        /// STATE_UNFINDED is ever set directly.
        /// </summary>
        public const int STATE_FINDED = 1;
        public const int STATE_FINISHED = 2;

        public const int ID_00 = 0;
        public const int ID_01 = 1;

        //讒偵?ｮ繧ｲ繝ｼ繝域ｩ滉ｸ?
        public const int ID_02 = 2;
        public const int ID_03 = 3;
        public const int ID_04 = 4;
        public const int ID_05 = 5;
        public const int ID_06 = 6;
        public const int ID_07 = 7;
        public const int ID_08 = 8;

        public const int ID_17 = 17;
        public const int ID_18 = 18;
        public const int ID_19 = 19;

        public const int FLAG_INIT = 1;
        public const int FLAG_KURIKAESU = 2;

        public static main.AppData apdat_;

        //隱ｬ譏取枚
        public string explain_;

        //逋ｺ隕九せ繧ｯ繝ｪ繝励ヨ
        public int[][] findTermScript_;

        public int[][] finishTermScript_;

        //熄?≪?邏譫懈仞縺肴枚譖ｸ閨槫咎」逶ｮ縲御ｹｱ謨ｰ蝠城｡後?ょ女謨ｰ蝠城｡後?老癇莠呵ｩｱ蝠城｡後?阪↑縺ｩ伜渕譛ｬ逧?↑蟋ｿ蜍｢讀懈渊謌先人蜩｡
        //豎晄ｴ鯉ｼ医せ繝ｭ繝?昴♂繝ｼ荳崎憾縺ｯ隗｣豕包ｼ尋
        //逋ｺ隕區tate_unfinded_???
        public int state_;

        public YuudouTextData() {
        }

        public YuudouTextData( string src ) {
            Load( src );
        }


        //貎ｮ逕堤ｩ榊ｺｦ蛻晄悄蛹悶??
        public void NewGame() {
            ChangeState( STATE_UNFINDED );
        }

        public void Load( string src ) {
            if ( apdat_ == null ) {
                apdat_ = main.AppData.GetInstance();
            }

            // Reads five tab-separated columns in fixed order: id, text, find script, finish
            // script and flag. A shorter row throws when s is indexed.
            int i = 0;
            string[] s = kairo.unity.util.StringUtil.Split( src, "\t" );

            id_ = java.lang.JInteger.ParseInt( s[i++] );

            explain_ = s[i++];
            findTermScript_ = EventData.ReadScript( s[i++] );
            finishTermScript_ = EventData.ReadScript( s[i++] );
            flag_ = java.lang.JInteger.ParseInt( s[i++] );
        }

        public void ChangeState( int state ) {
            state_ = state;
        }

        //菫晏ｭ?
        public void Serialize( java.io.OutputStream os ) {
            kairo.unity.util.StreamUtil.WriteShort( os, (short)state_ );
        }

        //隱ｭ霎ｼ???
        public void Deserialize( java.io.InputStream stream ) {
            state_ = kairo.unity.util.StreamUtil.ReadShort( stream );
        }
    }
}
