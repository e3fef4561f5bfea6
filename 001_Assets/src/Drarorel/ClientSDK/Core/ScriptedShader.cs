/*
 * Gives a component one material that uses a named shader. The material is taken from the object's
 * Renderer or, if there is none, from its UI Graphic, and is written back to the same place.
 * GetMaterial builds the material once and caches it, so later calls return the cached one
 * whatever shader name they pass.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Drarorel.ClientSDK.Core
{
	public class ScriptedShader : MonoBehaviourWithExposedProperties
	{
		/// <summary>
		/// Copy of the material assigned to renderer. Is created by calling GetMaterial.
		/// </summary>
		private Material materialInstance;
		
		public Material GetMaterial(string shaderName)
		{
			if (materialInstance == null)
			{
				var mat = FindMaterial();

				Shader shader = Shader.Find(shaderName);
				string generatedName = shaderName + " Generated";

				if (mat != null)
				{
					// A material already named "UI/Wave Generated" for shader "UI/Wave" is reused
					// as it is instead of being copied again.
					if (mat.name != generatedName)
					{
						materialInstance = new Material(mat);
						materialInstance.shader = shader;
						materialInstance.name = generatedName;
					}
					else
					{
						materialInstance = mat;
					}
				}
				else
				{
					materialInstance = new Material(shader);
					materialInstance.name = generatedName;
				}

				SetMaterial(materialInstance);
			}

			return materialInstance;
		}

		Material FindMaterial()
		{
			// Renderer is checked before Graphic, here and in SetMaterial.
			if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null)
			{
				return GetComponent<Renderer>().material;
			}

			Graphic graphics = GetComponent<Graphic>();
			if (graphics != null)
			{
				return graphics.material;
			}

			return null;
		}

		void SetMaterial(Material material)
		{
			if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null)
			{
				GetComponent<Renderer>().material = material;
				return;
			}

			Graphic graphics = GetComponent<Graphic>();
			if (graphics != null)
			{
				graphics.material = material;
				return;
			}
		}
	}
}
