/*
 * Defines one form class that serves many kinds of pop-up screen, picked by an integer type code
 * kept in type_. Alongside it sit the pixel layout constants, per-type lookup tables and the
 * mutable state those screens share. The static factories each return a ready instance: MakeDialog
 * splits a tab-separated button string into selectButtons_, and MakeNoMymenu reuses that path
 * before changing the type. MakeWait stores only a wait count, while both MakeTalkForm overloads
 * split text into pages and load the first page into a TextLayout. Every constructor passes 4 to
 * the base and sets untilActiveHide_, so each factory fills in only the fields its type needs.
 */
using System;
using kairo;
using kairo.unity;
using kairo.unity.m3d4;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using kairo.unity.util;
using UnityEngine;
using main;
using game;
using data;
using system;
using system.form;
using java.lang;
using java.util;

namespace form {
	public partial class SubForm : MyFormBase {

		/// <summary>
		/// Type codes run without gaps from 0 to 84 and are stored in type_. The parameterless
		/// constructor leaves type_ at 0, which is this talk code, so any factory that wants
		/// another type must set type_ itself.
		/// </summary>
		public const int TYPE_TALK = 0;

		public const int TYPE_DIALOG = 1;

		public const int TYPE_EVENT = 2;

		public const int TYPE_CONFIG = 3;

		public const int TYPE_MANUAL = 4;

		public const int TYPE_SAVE = 5;

		public const int TYPE_NEWS = 6;

		public const int TYPE_WAIT = 7;

		public const int TYPE_NO_MYMENU = 8;

		public const int TYPE_NOTES = 9;

		public const int TYPE_RESIDENT_INFO = 10;

		public const int TYPE_STAGE_RESULT = 11;

		public const int TYPE_MAPGROUP_LIST = 12;

		public const int TYPE_MAP_LIST = 13;

		public const int TYPE_CANCEL = 14;

		public const int TYPE_EDIT_TEAM = 15;

		public const int TYPE_SYUTUDOU_KAKUNIN = 16;

		public const int TYPE_RESIDENT_LIST = 17;

		public const int TYPE_RESIDENT_POWERUP_LIST = 18;

		public const int TYPE_RESIDENT_CELL_LIST = 19;

		public const int TYPE_CONFIRM_CELL = 20;

		public const int TYPE_CONFIRM_CONTINUE = 21;

		public const int TYPE_CONTINUE = 22;

		public const int TYPE_TICKET_TARINAI = 23;

		public const int TYPE_CONFIRM_STAMINA_KAIHUKU = 24;

		public const int TYPE_STAMINA_KAIHUKU = 25;

		public const int TYPE_CONFIRM_RESIDENT_BOX_KAKUTYOU = 26;

		public const int TYPE_RESIDENT_BOX_KAKUTYOU = 27;

		public const int TYPE_RESIDENT_BOX_TARINAI = 28;

		public const int TYPE_RESIDENT_GOUSEI = 29;

		public const int TYPE_RESIDENT_POWERUP = 30;

		public const int TYPE_TERM_LIST = 31;

		public const int TYPE_MENU_RESIDENT = 32;

		public const int TYPE_MENU_SHOP = 33;

		public const int TYPE_MENU_OTHER = 34;

		public const int TYPE_HONBU_LEVEL_UP = 35;

		public const int TYPE_SAKUSEN_LIST = 36;

		public const int TYPE_SKILL_LIST = 37;

		public const int TYPE_NOURYOKU_LIST = 38;

		public const int TYPE_EDIT_ITEM = 39;

		public const int TYPE_NOURYOKU_SYUUTOKU = 40;

		public const int TYPE_NOURYOKU_SYUUTOKU_LIST = 41;

		public const int TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST = 42;

		public const int TYPE_TAKARABAKO_LIST = 43;

		public const int TYPE_SYUGYOU_LIST = 44;

		public const int TYPE_ITEM_SHOP = 45;

		public const int TYPE_ITEM_LIST = 46;

		public const int TYPE_ITEM_RESIDENT_LIST = 47;

		public const int TYPE_NEW_RESIDENT = 48;

		public const int TYPE_ITEM_GET = 49;

		public const int TYPE_ITEM_SKILL_OBOETA = 50;

		public const int TYPE_ITEM_NOURYOKU_OBOETA = 51;

		public const int TYPE_ZISSEKI = 52;

		public const int TYPE_ZISSEKI_GET = 53;

		public const int TYPE_MENU_TYUUDAN = 54;

		public const int TYPE_NEW_GAME = 55;

		public const int TYPE_FRIEND_SENTAKU_LIST = 56;

		public const int TYPE_FRIEND_LIST = 57;

		public const int TYPE_FRIEND_OWAKARE_LIST = 58;

		public const int TYPE_FRIEND_TOUROKU_KAKUNIN = 59;

		public const int TYPE_FRIEND_INFO = 60;

		public const int TYPE_FRIEND_BONUS = 61;

		public const int TYPE_SYUGYOU_MAPGROUP_LIST = 62;

		public const int TYPE_SYUGYOU_RESIDENT_LIST = 63;

		public const int TYPE_SYUGYOU_CONFIRM = 64;

		public const int TYPE_SYUGYOU_RESULT = 65;

		public const int TYPE_TICKET_GET = 66;

		public const int TYPE_GOUSEI_RESIDENT_LIST = 67;

		public const int TYPE_HEYA_LIST = 68;

		public const int TYPE_HEYA_LEVEL_UP = 69;

		public const int TYPE_HEYA_CONFIRM = 70;

		public const int TYPE_ZISSEKI_GET_RESEARCH_POINT = 71;

		public const int TYPE_DEBUG_TIMEADVANCE = 72;

		public const int TYPE_KIYAKU = 73;

		public const int TYPE_TICKET_RIREKI = 74;

		public const int TYPE_GETSUGAKU_LOGIN_BONUS = 75;

		public const int TYPE_RESEARCH_POINT_GET = 76;

		public const int TYPE_HEYA_KAIHOU_CONFIRM = 77;

		public const int TYPE_RECYCLE_SHOP_TOP = 78;

		public const int TYPE_RECYCLE_SHOP = 79;

		public const int TYPE_RESIDENT_RECYCLE_LIST = 80;

		public const int TYPE_ITEM_RECYCLE_LIST = 81;

		public const int TYPE_RESIDENT_LIST_SKILL_RESET = 82;

		public const int TYPE_RESIDENT_LIST_NOURYOKU_RESET = 83;

		public const int TYPE_SKIP_SETSUMEI = 84; 

		/// <summary>
		/// Menu codes 0 to 18 form one continuous range, and each value is the index of its label
		/// in MENU_STR. Codes 0 to 5 are resident entries, 6 to 10 shop entries, 11 to 16 general
		/// menu entries and 17 to 18 battle entries.
		/// </summary>
		private const int MENU_RESIDENT_00 = 0;

		private const int MENU_RESIDENT_01 = 1;

		private const int MENU_RESIDENT_02 = 2;

		private const int MENU_RESIDENT_03 = 3;

		private const int MENU_RESIDENT_04 = 4;

		private const int MENU_RESIDENT_05 = 5;

		private const int MENU_SHOP_TICKET = 6;

		private const int MENU_SHOP_STAMINA = 7;

		private const int MENU_SHOP_ITEMBOX = 8;

		private const int MENU_SHOP_ITEM = 9;

		private const int MENU_SHOP_RECYCLE = 10;

		private const int MENU_MENU_00 = 11;

		private const int MENU_MENU_01 = 12;

		private const int MENU_MENU_02 = 13;

		private const int MENU_MENU_03 = 14;

		private const int MENU_MENU_04 = 15;
		
		private const int MENU_MENU_05 = 16;

		private const int MENU_BATTLE_00 = 17;

		private const int MENU_BATTLE_01 = 18;

		public const int TITLE_HEIGHT = 16;

		/// <summary>
		/// Starts at -1, which lies outside the 0 to 18 menu range, so no menu entry matches until
		/// a real code is stored.
		/// </summary>
		private int selectMenu_ = -1;

		/// <summary>
		/// Holds 85 rows of five values each, the same count as the TYPE_ codes 0 through 84, so
		/// keep the two in step when a type code is added.
		/// </summary>
		public static readonly int[][] configData_ = new int[][]{new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 3, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 3, 0, 1, 1}, new int[]{ 0, 3, 0, 2, 1}, new int[]{ 0, 3, 0, -1, 1}, new int[]{ 0, 3, 0, 0, 0}, new int[]{ 0, 0, 0, -1, 0}, new int[]{ 0, 0, 0, 0, 0}, new int[]{ 0, 3, 0, 0, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 0, 0, 0, 2, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 30, 3, 0, 8, 0}, new int[]{ 30, 3, 0, 8, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 30, 3, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 30, 3, 0, 2, 0}, new int[]{ 0, 0, 0, 2, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 2, 0}, new int[]{ 30, 3, 0, 2, 0}, new int[]{ 30, 3, 0, 2, 0}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 3, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 0, 0, 0, 1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 3, 0, -1, 0}, new int[]{ 0, 0, 0, 2, 1}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 0, 3, 0, 1, 0}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 0, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 0, 0, 0, 1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 1}, new int[]{ 30, 3, 0, 1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 0}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 3, 0, 2, 0}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 0, 0, 0, -1, 1}, new int[]{ 30, 3, 0, 1, 1}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 30, 3, 0, 1, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 32, 3, 0, 1, 0}, new int[]{ 0, 3, 0, -1, 1}};

		public int VIEW_X;

		public int VIEW_Y;

		/// <summary>
		/// The view starts as a 240 by 240 square, the same width as MAP_WND_W and the friend bonus
		/// and training map group window widths.
		/// </summary>
		public int VIEW_W = 240;

		public int VIEW_H = 240;

		public int head_ = (-1);

		public int body_ = (-1);

		public int mouth_ = (-1);

		public int eye_ = (-1);

		public int dialogId_ = (-1);

		/// <summary>
		/// Starts at -1, a value no button index taken from selectButtons_ can equal.
		/// </summary>
		public int result_ = (-1);

		public int feedInFrame_ = int.MaxValue;

		private int MAPGROUP_LIST_TOP = 67;

		private int ITEMSHOP_LIST_TOP = 67;

		private int MAP_LIST_TOP = 70;

		/// <summary>
		/// The treasure box grid is 4 by 4. With a step of 56 and width of 42 it spans 3*56+42 =
		/// 210 pixels across, and with a step of 68 and height of 54 it spans 3*68+54 = 258 pixels
		/// down.
		/// </summary>
		private int TAKARABAKO_LIST_X_NUM = 4;

		private int TAKARABAKO_LIST_Y_NUM = 4;

		private int SYUGYOU_LIST_TOP = 34;

		private int FRIEND_SENTAKU_LIST_TOP = 67;

		private int FRIEND_BONUS_LIST_TOP = 70;

		private int SYUGYOU_MAPGROUP_LIST_TOP = 70;

		private int ZISSEKI_LIST_TOP = 67;

		/// <summary>
		/// The ticket shop list is one column of seven rows; at TICKET_SHOP_LIST_SPAN_Y of 17 the
		/// rows cover 7*17 = 119 pixels.
		/// </summary>
		private int TICKET_SHOP_LIST_X_NUM = 1;

		private int TICKET_SHOP_LIST_Y_NUM = 7;

		private int RECYCLE_SHOP_LIST_TOP = 67;

		/// <summary>
		/// Starts equal to MENUHEIGHT_L (26); MENUHEIGHT_M (24) is the other row height declared
		/// next to it.
		/// </summary>
		private int menuHeight_ = 26;

		private const int MENUHEIGHT_L = 26;

		private const int MENUHEIGHT_M = 24;

		private bool listTouchComponentEnable_ = true;

		internal int listViewH_ = -1;

		internal int listViewW_ = -1;

		/// <summary>
		/// Both axes start at int.MaxValue, a coordinate no touch on a 240-wide view produces,
		/// until a real touch is stored.
		/// </summary>
		private int lastTouchX_ = int.MaxValue;

		private int lastTouchY_ = int.MaxValue;

		public AppData apdat_;

		private kairo.unity.ui.Canvas canvas_;

		private FormManager formMan_;

		public int type_;

		private int scrollMaximum_;

		public int scrollValue_;

		public int scrollValue2_;

		public int scrollValue3_;

		public bool untilActiveHide_;

		private int select_;

		private int select2_;

		private int select3_;

		private int select4_;

		private int x_;

		private int y_;

		private int loopCounter_;

		private int frame_;

		private int frame2_;

		private TextLayout textLay_;

		private TextLayout textLay2_;

		private int[][] menus_;

		private string[] selectButtons_;

		public int value1_;

		public int value2_;

		public int value3_;

		public int value4_;

		public long lvalue_;

		public int count_;

		public float fvalue1_;

		public string text_;

		public string text2_;

		public string[] textAry_;

		private int textIdx_;

		private int pagesNum_;

		public int page_;

		public int humanCharaIndex_;

		private SubForm dialog_;

		private FriendForm frmFriend_;

		private string talkArg_;

		private int nextIndex_;

		public int humanIndex_;

		public Human human_;

		public Character chara_;

		public long[] llist1_;

		public int[] list1_;

		public int[] list2_;

		public int[] list3_;

		public int[] list4_;

		public float[] flist1_;

		public float[] flist2_;

		public int[][] qlist1_;

		public int[][] qlist2_;

		public int[][] qlist3_;

		public Vector ary1_;

		public Vector ary2_;

		public Vector ary3_;

		public Vector ary4_;

		public Vector ary5_;

		public int mode_;

		public bool popOK_;

		public Human human1_;

		public Human human2_;

		public DelayEvent delayEvent_;

		private int[] eventIds_;

		private int[] eventAnim_;

		private string[] eventTexts_;

		private int jingle_;

		private ResourceManager[] resEvents_;

		private int saveState_;

		public int arg1_;

		public int arg2_;

		public int wait_;

		private bool inputMode_;

		private int inputFig_;

		public long touchInvalidTime_;

		public object notes_;

		/// <summary>
		/// A list bar is 28 high and repeats every 33, which leaves 5 pixels between bars.
		/// </summary>
		private const int LIST_BAR_H = 28;

		private const int LIST_BAR_SPAN = 33;

		private const int TAB_HEIGHT = 28;

		/// <summary>
		/// Map group rows step 200 across, equal to their width, and 30 down, which leaves 2 pixels
		/// under each 28-pixel row.
		/// </summary>
		private const int MAPGROUP_LIST_W = 200;

		private const int MAPGROUP_LIST_H = 28;

		private const int MAPGROUP_LIST_STEP_X = 200;

		private const int MAPGROUP_LIST_STEP_Y = 30;

		private const int ITEM_ICON_W = 30;

		private const int ITEM_ICON_H = 30;

		private const int ITEMSHOP_LIST_W = 200;

		private const int ITEMSHOP_LIST_H = 38;

		private const int ITEMSHOP_LIST_STEP_X = 200;

		private const int ITEMSHOP_LIST_STEP_Y = 42;

		private const int MAP_WND_W = 240;

		private const int MAP_WND_H = 200;

		/// <summary>
		/// Map list buttons are 107 wide and step 109, leaving a 2-pixel gap. Two columns need
		/// 107+109 = 216 pixels, which fits inside MAP_WND_W of 240.
		/// </summary>
		private const int MAP_LIST_W = 107;

		private const int MAP_LIST_H = 28;

		private const int MAP_LIST_STEP_X = 109;

		private const int MAP_LIST_STEP_Y = 31;

		private const int CHARA_ICON01_W = 42;

		private const int CHARA_ICON01_H = 44;

		private const int CHARA_ICON02_W = 52;

		private const int CHARA_ICON02_H = 94;

		private const int RESIDENT_LIST_TOP = 34;

		private const int RESIDENT_LIST_W = 42;

		private const int RESIDENT_LIST_H = 44;

		/// <summary>
		/// Resident cells are 42 by 44, the same size as CHARA_ICON01, and step 54 by 56, leaving a
		/// 12-pixel gap in both directions.
		/// </summary>
		private const int RESIDENT_LIST_STEP_X = 54;

		private const int RESIDENT_LIST_STEP_Y = 56;

		private const int RESIDENTINFO_LIST_W = 98;

		private const int RESIDENTINFO_LIST_H = 12;

		private const int RESIDENTINFO_LIST_STEP_X = 98;

		private const int RESIDENTINFO_LIST_STEP_Y = 12;

		private const int SAKUSEN_LIST_TOP = 42;

		private const int SAKUSEN_LIST_W = 220;

		private const int SAKUSEN_LIST_H = 36;

		private const int SAKUSEN_LIST_STEP_X = 220;

		private const int SAKUSEN_LIST_STEP_Y = 46;

		private const int SKILL_LIST_TOP = 34;

		private const int SKILL_LIST_W = 180;

		private const int SKILL_LIST_H = 28;

		private const int SKILL_LIST_STEP_X = 180;

		private const int SKILL_LIST_STEP_Y = 30;

		private const int NOURYOKU_LIST_TOP = 49;

		private const int NOURYOKU_SYUUTOKU_LIST_TOP = 34;

		private const int NOURYOKU_LIST_W = 200;

		private const int NOURYOKU_LIST_H = 28;

		private const int NOURYOKU_LIST_STEP_X = 200;

		private const int NOURYOKU_LIST_STEP_Y = 30;

		private const int ITEM_LIST_TOP = 34;

		private const int ITEM_LIST_W = 50;

		private const int ITEM_LIST_H = 50;

		private const int ITEM_LIST_STEP_X = 50;

		private const int ITEM_LIST_STEP_Y = 50;

		private const int TAKARABAKO_BACK_W = 42;

		private const int TAKARABAKO_BACK_H = 54;

		private const int TAKARABAKO_LIST_W = 42;

		private const int TAKARABAKO_LIST_H = 54;

		private const int TAKARABAKO_LIST_STEP_X = 56;

		private const int TAKARABAKO_LIST_STEP_Y = 68;

		private const int SYUGYOU_LIST_W = 200;

		private const int SYUGYOU_LIST_H = 59;

		private const int SYUGYOU_LIST_STEP_X = 200;

		private const int SYUGYOU_LIST_STEP_Y = 62;

		private const int FRIEND_SENTAKU_LIST_W = 196;

		private const int FRIEND_SENTAKU_LIST_H = 44;

		private const int FRIEND_SENTAKU_LIST_STEP_X = 196;

		private const int FRIEND_SENTAKU_LIST_STEP_Y = 46;

		private const int FRIEND_BONUS_LIST_WND_W = 240;

		private const int FRIEND_BONUS_LIST_WND_H = 200;

		private const int FRIEND_BONUS_LIST_W = 196;

		private const int FRIEND_BONUS_LIST_H = 44;

		private const int FRIEND_BONUS_LIST_STEP_X = 196;

		private const int FRIEND_BONUS_LIST_STEP_Y = 44;

		private const int SYUGYOU_MAPGROUP_LIST_WND_W = 240;

		private const int SYUGYOU_MAPGROUP_LIST_WND_H = 200;

		private const int SYUGYOU_MAPGROUP_LIST_W = 200;

		private const int SYUGYOU_MAPGROUP_LIST_H = 28;

		private const int SYUGYOU_MAPGROUP_LIST_STEP_X = 200;

		private const int SYUGYOU_MAPGROUP_LIST_STEP_Y = 28;

		private const int ZISSEKI_LIST_W = 196;

		private const int ZISSEKI_LIST_H = 56;

		private const int ZISSEKI_LIST_STEP_X = 196;

		private const int ZISSEKI_LIST_STEP_Y = 56;

		private const int HEYA_LIST_TOP = 67;

		private const int HEYA_LIST_W = 218;

		private const int HEYA_LIST_H = 62;

		/// <summary>
		/// Room rows are 218 wide but step 236 across and 66 down, which leaves gaps of 18 and 4
		/// pixels.
		/// </summary>
		private const int HEYA_LIST_STEP_X = 236;

		private const int HEYA_LIST_STEP_Y = 66;

		private const int TICKET_SHOP_LIST_W = 198;

		private const int TICKET_SHOP_LIST_H = 17;

		private const int TICKET_SHOP_LIST_SPAN_Y = 17;

		private const int RECYCLE_SHOP_LIST_W = 200;

		private const int RECYCLE_SHOP_LIST_H = 44;

		private const int RECYCLE_SHOP_LIST_STEP_X = 200;

		private const int RECYCLE_SHOP_LIST_STEP_Y = 46;

		private const int RECYCLE_ITEM_LIST_TOP = 34;

		private const int RECYCLE_ITEM_LIST_W = 200;

		private const int RECYCLE_ITEM_LIST_H = 36;

		private const int RECYCLE_ITEM_LIST_STEP_X = 200;

		private const int RECYCLE_ITEM_LIST_STEP_Y = 38;

		/// <summary>
		/// Stage categories are 0 to 2, and STAGE_CATEGORY_END (3) equals their count, so a loop
		/// over categories runs while the index is below END.
		/// </summary>
		private const int STAGE_CATEGORY_0 = 0;

		private const int STAGE_CATEGORY_1 = 1;

		private const int STAGE_CATEGORY_2 = 2;

		private const int STAGE_CATEGORY_END = 3;

		/// <summary>
		/// Together these give a visible resident grid of 6 columns by 3 rows, which is 18 cells.
		/// </summary>
		private const int SHOW_RESIDENT_H = 3;

		private const int SHOW_RESIDENT_W = 6;

		private const int SHOW_MAP_H = 5;

		private const int SHOW_BATTLE_ITEM_H = 5;

		private const int GOUSEI_SENTAKU_NUM = 4;

		private const int LIST_ROW_HEIHGT = 26;

		/// <summary>
		/// Builds ten tab-separated sort labels: two fixed labels, then Character.PARAM_NAME
		/// entries 0 to 6, then a price label. Field i therefore lines up with EDIT_LIST_SHOW_ code
		/// i, from 0 for rarity up to 9 for price. The string is built when the class initializes,
		/// so PARAM_NAME must already hold at least seven names by then.
		/// </summary>
		public static string TEXT_EDIT_SORT = "稀有\t等级\t" + Character.PARAM_NAME[0] + "\t" + Character.PARAM_NAME[1] + "\t" + Character.PARAM_NAME[2] + "\t" + Character.PARAM_NAME[3] + "\t" + Character.PARAM_NAME[4] + "\t" + Character.PARAM_NAME[5] + "\t" + Character.PARAM_NAME[6] + "\t出售价格";

		/// <summary>
		/// Holds nineteen labels indexed by the MENU_ codes 0 to 18, and each one passes through LT
		/// once at class initialization. A new menu code needs its label inserted at the matching
		/// position.
		/// </summary>
		private static readonly string[] MENU_STR = new string[]{LT("强化斗士"), LT("学习能力"), LT("使用道具"), LT("出售"), LT("查看斗士BOX"), LT("好友一览"), LT("点券商店"), LT("体力回复"), LT("扩张斗士BOX"), LT("道具商店"), LT("回收商店"), LT("好友"), LT("改变好友名"), LT("设定"), LT("玩法"), LT("结束"), LT("官方网站"), LT("放弃"), LT("继续")};
		public const int EVENT_HAPPY = 0;

		public const int EVENT_UNHAPPY = 1;

		public const int EVENT_RANKUP = 2;

		public const int EVENT_ASOBIKATA = 3;

		public const int EVENT_11 = 11;

		public const int EVENT_END = 13;

		private const int RESEVENT_SEB_BG = 0;

		private const int RESEVENT_SEB_CHARA = 1;

		private const int RESEVENT_SEB_STR_EVENT = 1;

		private const int RESEVENT_SEB_BG10 = 10;

		private const int RESEVENT_SEB_BG11 = 11;

		private const int RESEVENT_SEB_CHARA_GOUSEI = 20;

		private const int RESEVENT_SEB_STR_RANKUP = 1;

		private const int RESEVENT_SEB_ASOBIKATA = 4;

		/// <summary>
		/// Holds two labels joined by a tab, which InitDialog splits into buttons at index 0 and
		/// index 1.
		/// </summary>
		public static readonly string BUTTONSTR_HAI_IIE = LT("是\t否");

		private const int NEWS_LINES = 6;

		private const int NEW_RESIDENT_FRAME = 44;

		public const int FEED_IN_FRAME_END = 3;

		public const int EDIT_LIST_MODE_SELECT = 0;

		public const int EDIT_LIST_MODE_SHOW = 1;

		public const int EDIT_LIST_MODE_SELECT_ALL = 2;

		public const int FRIEND_LIST_NORMAL = 0;

		public const int FRIEND_LIST_EDIT = 1;

		public const int FRIEND_INFO_MODE_SELECT = 0;

		public const int FRIEND_INFO_MODE_OWAKARE = 1;

		public const int FRIEND_INFO_MODE_NONE = 2;

		public const int FRIEND_INFO_MODE_BONUS = 3;

		public const int EDIT_LIST_SHOW_RARE = 0;

		public const int EDIT_LIST_SHOW_LEVEL = 1;

		public const int EDIT_LIST_SHOW_HP = 2;

		public const int EDIT_LIST_SHOW_MP = 3;

		public const int EDIT_LIST_SHOW_POWER = 4;

		public const int EDIT_LIST_SHOW_DEFENCE = 5;

		public const int EDIT_LIST_SHOW_CHIRYOKU = 6;

		public const int EDIT_LIST_SHOW_SPEED = 7;

		public const int EDIT_LIST_SHOW_COST = 8;

		public const int EDIT_LIST_SHOW_PRICE = 9;

		public const int POWERUP_FRAME = 90;

		/// <summary>
		/// QUALITY, BGM and SE (0 to 2) index the parallel arrays CONFIG_NAMES, CONFIG_VALUE_NAMES,
		/// CONFIG_VALUES, CONFIG_VALUE_REVERSE and CONFIG_VALUE_MAX, each of which has length
		/// three. SPEED (98) and ORIENTATION (99) lie outside those arrays and cannot index them.
		/// </summary>
		internal static readonly int CONFIG_QUALITY = 0;

		internal static readonly int CONFIG_BGM = 1;

		internal static readonly int CONFIG_SE = 2;

		internal static readonly int CONFIG_SPEED = 98;

		internal static readonly int CONFIG_ORIENTATION = 99;

		internal static readonly string[] CONFIG_NAMES = new string[]{LT("画面"), LT("BG"), LT("音效")};

		/// <summary>
		/// Only the first setting has named choices, two of them, which matches its
		/// CONFIG_VALUE_MAX of 2. The other two settings have empty name arrays and a maximum of 6.
		/// </summary>
		internal static readonly string[][] CONFIG_VALUE_NAMES = new string[][]{new string[]{LT("画面优先"), LT("速度优先")}, new string[0], new string[0]};

		internal static readonly int[] CONFIG_VALUES = new int[]{393216, 524288, 589824};

		/// <summary>
		/// Only the first setting, quality, is flagged true here.
		/// </summary>
		internal static readonly bool[] CONFIG_VALUE_REVERSE = new bool[]{true, false, false};

		internal static readonly int[] CONFIG_VALUE_MAX = new int[]{2, 6, 6};

		public int pow_wait_;

		private static int RESIDENTINFO_LIST_TOP = 34;

		private static int TAKARABAKO_LIST_TOP = 46;

		/// <summary>
		/// Because the field is static, every SubForm instance shares this one three-slot array.
		/// </summary>
		private static object[] getNotes_result = new object[3];

		internal FriendForm friendForm_;

		private global::java.lang.JThread th_;

		private int threadState_;

		private long touchBegin_;

		private SubForm submenuParent_;

		private int submenuIndex_;

		internal int listBoxWidth_;

		internal int listBoxHeight_;

		internal int space_;

		private int slideOffsetX_;

		private int slideSpeedX_;

		private bool isSliding_;

		private int slideDirection_;

		private bool autoSliding_;

		private float dragY_;

		private int overTouchScroll_;

		internal int scrollBarAlpha_;

		internal int scrollBarFrame_;

		private float touchScrollSpeed_;

		private float touchScrollDecimal_;

		private float touchDragDistance_;

		internal int touchScroll_;

		internal int numElements_;

		internal int numMaxElements_;

		internal int numMaxViewW_;

		internal int numMaxViewH_;

		internal int numMaxPages_;

		private long lastTouchTime_;

		private const int THSTATE_NONE = 0;

		private const int THSTATE_RUN = 1;

		private const int THSTATE_SUCCESS = 2;

		private const int THSTATE_FAILURE = 3;

		internal Vector3D touchCameraSpeed_ = new Vector3D();

		internal Vector3D touchCameraDecimal_ = new Vector3D();

		internal FastVector touchCameraPoint_ = new FastVector();

		private int touchCameraSelect_ = (-1);

		internal bool touchDragCamera_;

		internal bool touchBuildDrag_;

		/// <summary>
		/// Leaves type_ at 0, so callers assign the real type themselves, as the dialog and talk
		/// factories do.
		/// </summary>
		public SubForm() : base(4)
		{
			untilActiveHide_ = true;
		}

		public SubForm(int type) : base(4)
		{
			type_ = type;
			select_ = 0;
			untilActiveHide_ = true;
		}

		/// <summary>
		/// The position goes to x_ and y_, and select_ starts at the first entry.
		/// </summary>
		public SubForm(int type, int x, int y) : base(4)
		{
			type_ = type;
			x_ = x;
			y_ = y;
			select_ = 0;
			untilActiveHide_ = true;
		}

		/// <summary>
		/// A dialog, for example, prints as "SubForm:1".
		/// </summary>
		public override string ToString()
		{
			return "SubForm:" + type_;
		}

		/// <summary>
		/// Resets position and selection before storing the text, so a reused instance starts at
		/// the first button again. An empty button string falls back to one default label.
		/// Otherwise the string is split on tabs, so "A\tB" yields A at index 0 and B at index 1.
		/// </summary>
		public void InitDialog(string text, string buttons)
		{
			x_ = 0;
			y_ = 0;
			select_ = 0;
			text_ = text;
			if (StringEx.Length(buttons) == 0)
			{
				buttons = LT("了解");
			}
			selectButtons_ = StringUtil.Split(buttons, "\t");
		}

		public static SubForm MakeDialog(string text, string buttons)
		{
			// Uses the parameterless constructor, marks the form as a dialog and then fills in
			// text and buttons through InitDialog.
			SubForm subForm = new SubForm();
			subForm.type_ = TYPE_DIALOG;
			subForm.InitDialog(text, buttons);
			return subForm;
		}

		public static SubForm MakeDialog(string text)
		{
			// Passing an empty button string makes InitDialog use its single default label.
			return MakeDialog(text, string.Empty);
		}

		public static SubForm MakeDialog(string text, string buttons, int defaultSelect)
		{
			SubForm subForm = MakeDialog(text, buttons);
			// defaultSelect is stored as given, without a check against the button count, so
			// callers must pass a valid index into the split button list.
			subForm.select_ = defaultSelect;
			return subForm;
		}

		public static SubForm MakeNoMymenu(string text)
		{
			// Built as an ordinary two-button dialog and then retyped. The type must be assigned
			// after MakeDialog returns, because MakeDialog sets TYPE_DIALOG.
			SubForm subForm = MakeDialog(text, LT("是\t否"));
			subForm.type_ = TYPE_NO_MYMENU;
			return subForm;
		}

		public static SubForm MakeWait(int wait)
		{
			// Sets only wait_ on a TYPE_WAIT form; no text, buttons or layout are prepared.
			SubForm subForm = new SubForm(TYPE_WAIT);
			subForm.wait_ = wait;
			return subForm;
		}

		//------------------------------------------------------------------
		//  トークフォーム作成
		//------------------------------------------------------------------
		public static SubForm MakeTalkForm(int msgId, string arg)
		{
			AppData appData = AppData.GetInstance();
			// Each talks_ entry is a tab-separated record: field 0 is the character index, field 1
			// the next index, and every later field is one page. For example, "2\t5\tHi\tBye"
			// gives humanCharaIndex_ 2, nextIndex_ 5 and textAry_ {"Hi","Bye"}. A record needs at
			// least three fields, because the page array is fields.Length - 2 long and page 0 is
			// shown at once.
			string text = AppData.talks_[msgId];
			if (arg != null)
			{
				// The arg and <name> substitutions run before the split, so their results can land
				// in any field, including the two numeric ones.
				text = StringUtil.Replace(text, arg);
			}
			if (appData.save_ != null)
			{
				text = StringUtil.Replace(text, "<name>", (string)appData.save_.strs[0]);
			}
			string[] fields = StringUtil.Split(text, "\t");
			int charaIndex = JInteger.ParseInt(fields[0]);
			// A character index of -1 falls back to save_.ints[5], and if that is also -1, to 0.
			// For example, field 0 of "-1" with ints[5] of -1 ends at 0. This fallback reads
			// save_, so it needs a loaded save.
			if (charaIndex == -1)
			{
				charaIndex = (int)appData.save_.ints[5];
			}
			if (charaIndex == -1)
			{
				charaIndex = 0;
			}
			SubForm subForm = new SubForm();
			subForm.talkArg_ = arg;
			subForm.type_ = TYPE_TALK;
			subForm.x_ = 0;
			subForm.y_ = 0;
			subForm.select_ = 0;
			subForm.humanCharaIndex_ = charaIndex;
			subForm.nextIndex_ = JInteger.ParseInt(fields[1]);
			subForm.textAry_ = new string[fields.Length - 2];
			// Copies fields from index 2 onward; a four-field record gives 4 - 2 = 2 pages.
			JSystem.Arraycopy(fields, 2, subForm.textAry_, 0, fields.Length - 2);
			subForm.textIdx_ = 0;
			// Each talk form gets its own layout: 184 by 82 at speed 3000, black text and line
			// spacing 10. textIdx_ of 0 selects the first page.
			subForm.textLay_ = new TextLayout();
			subForm.textLay_.SetSize(184f, 82f);
			subForm.textLay_.SetSpeed(3000);
			subForm.textLay_.SetColor(AppData.COLOR_BLACK);
			subForm.textLay_.SetLineSpace(10);
			subForm.textLay_.SetText(subForm.textAry_[subForm.textIdx_]);
			return subForm;
		}

		//------------------------------------------------------------------
		//  トークフォーム作成
		//------------------------------------------------------------------
		public static SubForm MakeTalkForm(int characterIndex, string text, string arg)
		{
			AppData appData = AppData.GetInstance();
			// Uses the same substitutions as the other overload, but splits the whole text into
			// pages with no numeric header. The character index is used as given, with no -1
			// fallback, and nextIndex_ is fixed at -1. "A\tB" gives two pages.
			if (arg != null)
			{
				text = StringUtil.Replace(text, arg);
			}
			if (appData.save_ != null)
			{
				text = StringUtil.Replace(text, "<name>", (string)appData.save_.strs[0]);
			}
			SubForm subForm = new SubForm();
			subForm.talkArg_ = arg;
			subForm.type_ = TYPE_TALK;
			subForm.x_ = 0;
			subForm.y_ = 0;
			subForm.select_ = 0;
			subForm.humanCharaIndex_ = characterIndex;
			subForm.nextIndex_ = (-1);
			subForm.textAry_ = StringUtil.Split(text, "\t");
			subForm.textIdx_ = 0;
			subForm.textLay_ = new TextLayout();
			subForm.textLay_.SetSize(184f, 82f);
			subForm.textLay_.SetSpeed(3000);
			subForm.textLay_.SetColor(AppData.COLOR_BLACK);
			subForm.textLay_.SetLineSpace(10);
			subForm.textLay_.SetText(subForm.textAry_[subForm.textIdx_]);
			return subForm;
		}
	}
}
