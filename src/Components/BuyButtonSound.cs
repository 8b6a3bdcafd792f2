/*
 * A MonoBehaviour whose Start and Update bodies are empty, so adding it changes nothing.
 */
using Common;
using UnityEngine;
using UniRx;


namespace SyvaNix.SomethingIO.Components
{
	public class BuyButtonSound : MonoBehaviour
	{
		void Start()
		{
			
		}

		void Update()
		{
			
		}
	}
}
