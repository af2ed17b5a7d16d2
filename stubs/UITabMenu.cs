// Stand-in for the Studio23 tab menu: each child of the menu is a tab Button; a click raises OnTabSelectedCallback with its index.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Studio23.UI
{
	public class UITabMenu : MonoBehaviour
	{
		public Action<int> OnTabSelectedCallback;

		void Awake()
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				int tab = i;
				transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() => OnTabSelectedCallback(tab));
			}
		}
	}
}
