/*
 * Empty screen whose entering and leaving come entirely from SceneScreen.
 */
using UnityEngine;

public class EnterGiftScreen : SceneScreen 
{

}
