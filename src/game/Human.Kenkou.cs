/*
 * Partial Human members that choose a fighting style from saved or map strategy data, switch a
 * fighter into the escape state, and step the kenkou_ value. UpdateKenkou is the per-call driver.
 * It uses IsZekkoutyou (20 and above) and IsZehhutyou (-1 and below) to pick one of three bands.
 * Battle and room rules are the same in the low band and differ in the high and middle bands.
 */
using UnityEngine;
using data;
using kairo.unity.util;
using java.util;
using main;

namespace game
{
	public partial class Human
	{
		//作戦での戦い方を取得する
		public int GetSakusenTatakaikata(){
			// With no battle humans the result is style 1, the same default returned when no
			// branch below returns.
			if( apdat_.battleHumans_ == null || apdat_.battleHumans_.Size() == 0 ) return 1;
			if( type_ == 0 ){ //自分の居場所
				if( (int)apdat_.save_.ints[27] == 3 ){ //ごうりの場所にいる時
					int idx = apdat_.GetBattleResidentIndex(this);
					if(idx != -1){
						// Per-resident styles sit in consecutive save slots starting at 33, offset
						// by this human's battle index; index 2 reads slot 35.
						return (int)apdat_.save_.ints[33 + idx];
					}
				} else {
					return apdat_.GetSakusen().tatakaikata_;
				}
			} else { //敵の居場所
				// Map strategies 3 and -1 are not looked up and fall through to the default 1.
				if( apdat_.stageMap_.mapData_.sakusen_ != 3 && apdat_.stageMap_.mapData_.sakusen_ != -1 ){ 
					return apdat_.sakusenData_[apdat_.stageMap_.mapData_.sakusen_].tatakaikata_;
				}
			}
			return 1;
		}

		//逃亡状態へ変化する
		public void Escape(){
			SetHp(0);
			ChangeState( STATE_ESCAPE );
			apdat_.frmStage_.AddPopup( 2, 56, "逃走了・・・", new int[]{ id_ }, apdat_.frmStage_.GetPopupNullLine(), 0 );
			// The event runs only while event 39 is not yet marked as done.
			if( apdat_.CheckAlreadyEvent( 39 ) == false ) apdat_.ExecEvent( 39, null, null );
		}

		//腹具合を回復させる
		public void KaihukuZehhutyou(){
			// Only raises values below 10; values of 10 or more stay as they are.
			if( (int)kenkou_ < 10 ) kenkou_ = (SecureInt)10;
		}

		//腹八分目のチェック
		public bool IsZekkoutyou(){
			return (int)kenkou_ >= 20;
		}

		//腹具合が悪いかのチェック
		public bool IsZehhutyou(){
			return (int)kenkou_ <= -1;
		}


		//健康状態を変化させる
		public void UpdateKenkou(bool battle){
			if( battle ){
				if( IsZekkoutyou() ){ //戦争中に飽食の限りを尽くしてはならない
					kenkou_ = (SecureInt)10;
				}
				else if( IsZehhutyou() ){ //空腹回復
					// A low value climbs by 1 per call until it reaches 0, then jumps straight to
					// 10: -2 goes to -1, then to 0, which becomes 10.
					kenkou_ = (SecureInt)AppData.Clamp( (int)kenkou_ + 1, -10, 30 ); //プラスに変化させる
					if( IsZehhutyou() == false ){ //正常範囲となった
						kenkou_ = (SecureInt)10;
					}
				}
				else { //ステーテイス低下
					kenkou_ = (SecureInt)AppData.Clamp( (int)kenkou_ - AppData.Random4battle( 2 ), -10, 30 ); //マイナスに変化させる
					if( IsZehhutyou() ){ //空腹レベルになった時、判定用
						// On dropping into the low band, the value is replaced by -7 plus
						// Random(2) plus the level of heyaData_[7], and this result is not
						// clamped.
						kenkou_ = (SecureInt)(-7 + AppData.Random( 2 ) + apdat_.heyaData_[7].level_);
					}
				}
			}
			else { //武将部屋
				if( IsZekkoutyou() ){ //満腹度が高い状態ならば、健康度は下がる
					kenkou_ = (SecureInt)AppData.Clamp( (int)kenkou_ - AppData.Random4battle( 2 ), -10, 30 ); //マイナスに変化させる
				}
				else if( IsZehhutyou() ){ //空腹回復
					kenkou_ = (SecureInt)AppData.Clamp( (int)kenkou_ + 1, -10, 30 ); //プラスに変化させる
					if( IsZehhutyou() == false ){ //正常範囲となった
						kenkou_ = (SecureInt)10;
					}
				}
				else { //ステーテイス回復
					kenkou_ = (SecureInt)AppData.Clamp( (int)kenkou_ + AppData.Random4battle( 2 ), -10, 30 ); //プラスに変化させる
				}
			}
		}
	}
}
