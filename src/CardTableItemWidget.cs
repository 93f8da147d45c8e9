/*
 * Draws one card cell in a table. SetItemContent or OnEnable sets the card texture and the width
 * of the level badge. Update copies the card's ui flags onto the overlay sprites every frame. Taps
 * and presses are sent as messages to the nearest parent CardSelector.
 */
using UnityEngine;

public class CardTableItemWidget : TDUITableItemWidget {
	public	TDCardData			_data;
	public	UITextureCard		_uiCard;
	public	UISlicedSprite		_listSelected;
	public	UISlicedSprite		_cantSelected;
	public	UISlicedSprite		_uiSelected;
	public	UISprite			_uiUsed;
	public 	GameObject			_cost;
	public 	GameObject			_level;
	public 	UILabel				_levelValue;
	public 	UISprite			_levelBG;
	public  BitmapNumber		_number;
	
	public override void SetItemContent(object content) {
		// Content that is not a TDCardData becomes null and clears the cell.
		_data = content as TDCardData;
		Reload();
	}
	//初期化・データ更新時呼び出す
	public void Reload() {
		// All overlays start hidden; Update turns on the ones the card's flags ask for.
		_listSelected.gameObject.SetActiveRecursively(false);
		_cantSelected.gameObject.SetActiveRecursively(false);
		_uiSelected.gameObject.SetActiveRecursively(false);
		_uiUsed.gameObject.SetActiveRecursively(false);
		_cost.SetActiveRecursively(false);
		_level.SetActiveRecursively(false);
		
		
		
		//テーブルで非表示になったら
		if(_data == null){
			// A null card means the cell is empty, so its texture is unloaded and the card is
			// hidden.
			_uiCard.UnloadTexture();
			_uiCard.gameObject.SetActiveRecursively(false);
		}
		else{
			//レベルのサイズ変更
			if(_levelBG != null){
				Vector3 scale = _levelBG.transform.localScale;
				// The badge widens for two-digit levels: level 9 gets 48, level 10 gets 68.
				if(_data.level < 10){
					scale.x = 48; // 一桁
				}
				else{
					scale.x = 68;// 二桁
				}
				_levelBG.transform.localScale = scale;
			}
			
			_uiCard.gameObject.SetActiveRecursively(true);
			_uiCard.LoadTexture(_data.cardId, new Vector2(112,140), Card.CardSize.M, true);
		}
	}
	
	void OnEnable(){
		Reload();
	}
	
	public void Update() {
		if(_data != null){
			if(_data.uiListSelected != _listSelected.gameObject.active){
				_listSelected.gameObject.SetActiveRecursively(_data.uiListSelected);
			}
			
			// These overlays are set every frame, so a change to the card's flags shows without a
			// reload.
			_cantSelected.gameObject.SetActiveRecursively(!_data.uiCanSelected);
			_uiSelected.gameObject.SetActiveRecursively(_data.uiSelected);
			_uiUsed.gameObject.SetActiveRecursively(_data.uiUsing);
			_cost.gameObject.SetActiveRecursively(_data.uiShowCost);
			if(_data.uiShowCost){
				_number.SetValue(_data.deckCost);
			}
			// The level shows only on cards that are not selected.
			if (!_data.uiSelected) {
				_level.SetActiveRecursively(true);
				_levelValue.text = string.Format("{0:d}", _data.level);
			}
			else {
				_level.SetActiveRecursively(false);
			}
		}
	}
		
	//ボタンコールバック
	void OnTap() {
		// Each handler sends a message named for its action, with this cell's card;
		// DontRequireReceiver keeps a missing handler silent.
		CardSelector cardSelector = NGUITools.FindInParents<CardSelector>(gameObject);
		if (null != cardSelector) {
			cardSelector.SendMessage("SelectCard", this._data, SendMessageOptions.DontRequireReceiver);
		}
	}
	void OnDoubleTap() {
		CardSelector cardSelector = NGUITools.FindInParents<CardSelector>(gameObject);
		if (null != cardSelector) {
			cardSelector.SendMessage("DirectSelectCard", this._data, SendMessageOptions.DontRequireReceiver);
		}
	}
	void OnPressCard() {
		CardSelector cardSelector = NGUITools.FindInParents<CardSelector>(gameObject);
		if (null != cardSelector) {
			cardSelector.SendMessage("PressCard", this._data, SendMessageOptions.DontRequireReceiver);
		}
	}
	void OnReleaseCard() {
		CardSelector cardSelector = NGUITools.FindInParents<CardSelector>(gameObject);
		if (null != cardSelector) {
			cardSelector.SendMessage("ReleaseCard", this._data, SendMessageOptions.DontRequireReceiver);
		}
	}
}
