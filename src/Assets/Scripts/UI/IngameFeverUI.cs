/*
 * Shows the fever time left as the fill amount of one image.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameFeverUI : MonoBehaviour
{
    public Image _feverTimer;
    
    public void SetFeverTimeRate(float rate)
    {
        _feverTimer.fillAmount = rate;
    }
}
