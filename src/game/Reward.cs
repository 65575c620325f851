/*
 * Moves one dropped reward through a frame-counted state machine. While appearing, it arcs from
 * its start point toward its target. It then either waits briefly or is handed straight to
 * frmStage_.TouchReward. Once taken, it may start a one-time event for a rare reward. ChangeState
 * resets frame_, so each state times itself from zero. Serialize and Deserialize write and read
 * all twelve fields in the same order.
 */
using java.io;
using kairo.unity.util;
using main;

namespace game
{
	public class Reward
	{
		public const int TYPE_CHARA = 0;
		public const int TYPE_COIN = 1;
		public const int TYPE_COINS = 2;
		public const int TYPE_ELEMENT = 3;
		public const int TYPE_HEART = 4;
		public const int TYPE_TAKARABAKO_CHARA = 5;
		public const int TYPE_TAKARABAKO_ITEM = 6;
		public const int TYPE_ITEM = 7;
		public const int TYPE_RESEARCH_POINT = 8;
		public const int TYPE_END = 9;

		public const int STATE_APPEAR = 0;
		public const int STATE_WAIT = 1;
		public const int STATE_OPEN = 2;
		public const int STATE_DISPOSE = 3;
		public const int STATE_DISPOSE_WAIT = 4;
		public const int STATE_GETTED = 5;
		public const int END_FRAME_APPEAR = 20;

		private static AppData apdat_ = null; //シングルトン
		public int id_;
		public float x_;
		public float y_;
		public float z_;
		public int frame_;
		public int type_;
		public int value_;
		public int state_;
		public float fx_;
		public float fy_;
		public float tx_;
		public float ty_;

		//のデフォルトコンストラクタ
		public Reward(){
			if(apdat_ == null)apdat_ = AppData.GetInstance();
			// Update has no branch for STATE_WAIT, so a default-built reward stays still until its
			// state is changed.
			ChangeState(STATE_WAIT);
		}

		//コンストラクタ
		public Reward( int type, float fx, float fy, float tx, float ty, int value ){
			if(apdat_ == null)apdat_ = AppData.GetInstance();
			type_ = type;
			// Position starts at the from point, and fx_/fy_ are kept so each appear frame can be
			// recomputed from frame_.
			x_ = fx;
			y_ = fy;
			fx_ = fx;
			fy_ = fy;
			tx_ = tx;
			ty_ = ty;
			value_ = value;
			ChangeState(STATE_APPEAR);
		}


		//シリアル化する
		public void Serialize( OutputStream os ){
			StreamUtil.WriteInt( os, id_ );
			StreamUtil.WriteFloat( os, x_ );
			StreamUtil.WriteFloat( os, y_ );
			StreamUtil.WriteFloat( os, z_ );
			StreamUtil.WriteInt( os, frame_ );
			StreamUtil.WriteInt( os, type_ );
			StreamUtil.WriteInt( os, value_ );
			StreamUtil.WriteInt( os, state_ );
			StreamUtil.WriteFloat( os, fx_ );
			StreamUtil.WriteFloat( os, fy_ );
			StreamUtil.WriteFloat( os, tx_ );
			StreamUtil.WriteFloat( os, ty_ );
		}

		/// <summary>
		/// Reads fields in exactly the order Serialize writes them; a change to one must be matched
		/// in the other.
		/// </summary>
		public void Deserialize( InputStream stream ){
			id_ = StreamUtil.ReadInt( stream );
			x_ = StreamUtil.ReadFloat( stream );
			y_ = StreamUtil.ReadFloat( stream );
			z_ = StreamUtil.ReadFloat( stream );
			frame_ = StreamUtil.ReadInt( stream );
			type_ = StreamUtil.ReadInt( stream );
			value_ = StreamUtil.ReadInt( stream );
			state_ = StreamUtil.ReadInt( stream );
			fx_ = StreamUtil.ReadFloat( stream );
			fy_ = StreamUtil.ReadFloat( stream );
			tx_ = StreamUtil.ReadFloat( stream );
			ty_ = StreamUtil.ReadFloat( stream );
		}

		public void ChangeState( int state ){
			frame_ = 0;
			state_ = state;
		}

		//更新処理
		public void Update(){
			if( state_ == STATE_OPEN ){ //開封した後
				frame_ = ( frame_ + 1 ) % int.MaxValue;
				if( frame_ >= END_FRAME_APPEAR ){
					// Opened rewards move to STATE_DISPOSE after 20 frames; Update has no branch
					// for that state, so nothing further happens here.
					ChangeState( STATE_DISPOSE );
				}
			}
			else if( state_ == STATE_APPEAR ){ //表示
				frame_ = ( frame_ + 1 ) % int.MaxValue;
				if( frame_ >= END_FRAME_APPEAR ){
					if( type_ == TYPE_CHARA || type_ == TYPE_ITEM || type_ == TYPE_TAKARABAKO_CHARA || 
						type_ == TYPE_TAKARABAKO_ITEM || type_ == TYPE_ITEM || type_ == TYPE_COIN || type_ == TYPE_COINS || type_ == TYPE_RESEARCH_POINT ){
						// Characters, items, chests, coins and research points snap to their
						// clamped target at height 0 and wait a few frames. Element and heart
						// rewards are handed to TouchReward at once.
						ChangeState( STATE_DISPOSE_WAIT );
						x_ = tx_;
						// As in the arc below, x is kept 5 units inside the visible map width and
						// y stays within 128..166.
						x_ = AppData.Clamp( x_, (float)(apdat_.stageMap_.viewX_ + 5 ), (float)(apdat_.stageMap_.viewX_ + apdat_.stageMap_.viewW_ - 5) );
						y_ = ty_;
						y_ = AppData.Clamp( y_, 128f, 166f );
						z_ = 0;
					} else if( type_ == TYPE_ELEMENT || type_ == TYPE_HEART ){
						apdat_.frmStage_.TouchReward( this, false );
						return;
					}
				}
				else {
					// Linear step per frame toward the target: fx 0 and tx 40 give dx 2, so frame
					// 10 puts x at 20 before clamping. z adds a parabolic hop over the 20 frames.
					float dx = (tx_ - fx_) / (float)END_FRAME_APPEAR;
					float dy = (ty_ - fy_) / (float)END_FRAME_APPEAR;
					// The int cast truncates x and y to whole units before clamping.
					x_ = (int)(fx_ + dx * frame_);
					x_ = AppData.Clamp( x_, (float)(apdat_.stageMap_.viewX_ + 5 ), (float)(apdat_.stageMap_.viewX_ + apdat_.stageMap_.viewW_ - 5) );
					y_ = (int)(fy_ + dy * frame_);
					y_ = AppData.Clamp( y_, 128f, 166f );
					z_ = AppData.GetParabolaValue( 60f, END_FRAME_APPEAR, frame_ );
				}
			}
			else if( state_ == STATE_DISPOSE_WAIT ){
				frame_ = ( frame_ + 1 ) % int.MaxValue;
				// TouchReward is called at frame 5 and on every later frame until this reward's
				// state changes.
				if( frame_ >= 5 ){
					apdat_.frmStage_.TouchReward( this, false );
				}
			}
			else if( state_ == STATE_GETTED ){
				// After being taken, the reward counts up to 20 frames. It then checks rarity on
				// each later call, and the CheckAlreadyEvent guard stops event 69 from starting
				// again.
				if( frame_ < END_FRAME_APPEAR ){
					frame_ = ( frame_ + 1 ) % int.MaxValue;
				} else {
					if( type_ == TYPE_CHARA || type_ == TYPE_ITEM ){
						if( IsRare() && apdat_.CheckAlreadyEvent( 69 ) == false ){ //レア度の高い報酬を取得した
							apdat_.ExecEvent( 69, null, null );
						}
					}
				}
			}
		}

		//現在のアイテムのレア度だけチェックする
		public bool IsRare(){
			// A character is rare by its own IsRare. An item is rare when its stage item data has
			// a skill or an ability other than -1. Every other type counts as not rare.
			if( type_ == TYPE_CHARA && apdat_.characters_[value_].IsRare() ){
				return true;
			}
			else if( type_ == TYPE_ITEM ){
				if( apdat_.stageItemData_[value_].skill_ != -1 ||	apdat_.stageItemData_[value_].nouryoku_ != -1 ){
					return true;
				}
			}
			return false;
		}

	}
}
