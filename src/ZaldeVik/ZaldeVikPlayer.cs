/*
 * Links a ZaldeVikCamera and a ZaldeVikWand in one component, with no logic of its own.
 */
using UnityEngine;

namespace ZaldeVik
{
	public class ZaldeVikPlayer : MonoBehaviour
	{
		public ZaldeVikCamera m_PlayerCamera;
		public ZaldeVikWand m_Wand;
	}
}
