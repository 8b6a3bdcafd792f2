/*
 * Holds three serialized references, LOD_0 to LOD_2; its OnEnable, Start and Update bodies are
 * empty, so nothing here switches between them.
 */
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class FoodLODComponent : MonoBehaviour
    {
        [SerializeField, ShowOnly] GameObject LOD_0;
        [SerializeField, ShowOnly] GameObject LOD_1;
        [SerializeField, ShowOnly] GameObject LOD_2;

		void OnEnable ()
        {
		}

		void Start ()
        {
	        
		}
	
		void Update ()
        {
	        
		}
    }
}
