/*
 * Edit-mode helper. It runs only while the application is not playing. There it creates a default
 * tokenizer, registers it with the text manager, and copies each serialized key/value pair from
 * the inspector list into it on every Update.
 */
using System;
using System.Collections.Generic;
using Drarorel.Multiplayer.Games;

using UnityEngine;
using Drarorel.ClientSDK.Core;

namespace Drarorel.ClientSDK.Localization
{
	[Serializable]
	[ExecuteInEditMode] 
	public class SampleTokenizer : MonoBehaviour
	{
		public List<TokenItem> source;
		private  ITokenizer tokenizer;

		void Start()
		{
			if (!Application.isPlaying)
			{
				tokenizer = new DefaultTokenizer();

				TextManager.Instance.SetTokenizer(tokenizer);
			}
		}

		public void Update()
		{
			if (!Application.isPlaying)
			{
				// The tokenizer is recreated and registered again if Start did not set it, so
				// pushed values always reach a registered tokenizer.
				if (tokenizer == null)
				{
					tokenizer = new DefaultTokenizer();
					TextManager.Instance.SetTokenizer(tokenizer);
				}
				foreach (var item in source)
				{
					(tokenizer as DefaultTokenizer).SetTokenValue(item.key, item.value);
				}
			}
		}
	}

	[Serializable]
	public class TokenItem
	{
		[SerializeField] public string key;
		[SerializeField] public string value;
	}
}
