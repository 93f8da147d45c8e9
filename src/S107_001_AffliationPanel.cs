/*
 * Exposes the panel's serialized affiliation code. Setting battlePoint writes the value to the
 * label and shows the label.
 */
using UnityEngine;

public class S107_001_AffliationPanel : MonoBehaviour {

    public	TDAffiliationCode	affliationCode			{ get { return _affliationCode; }} 
    public  int					battlePoint				{ get { return _battlePoint; } set { _battlePoint = value; _labelBP.text = value.ToString(); _labelBP.gameObject.SetActive(true); }} 
	 
    [SerializeField]
    private TDAffiliationCode	_affliationCode;

    [SerializeField]
    private UILabel				_labelBP;

    private	int					_battlePoint;

}
