using UnityEngine;
using UnityEngine.UI;

public class DetailCarStatusComp : MonoBehaviour {
	public Text lbAttributeName, lbAttributeValue;

	public void SetValue(int defaultValue, int additionValue){
		// Shows the sum of the base value and the bonus as plain text.
		lbAttributeValue.text = (defaultValue + additionValue) + string.Empty; 
	}
}
