/*
 * Tints the Image on the same GameObject with a given colour, and stores a language string.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class LanguageOptionButton : MonoBehaviour {
	
	public string Language;
	private Image img;
	
	private void Awake()
    {
        img = GetComponent<Image>();
    }
	
	public void Colorize(Color c)
    {
        img.color = c;
    }
}
