// Stands in for Unity's built-in components (animation, audio, particles, cameras, canvases, renderers, colliders): they keep what is set on them and do nothing else; an Animator goes to the state its trigger names; a polygon collider gives the world bounds of its path; Physics finds the box colliders a box overlaps.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	/// <summary>
	/// An Animator without a controller: a trigger moves it at once into the state of the trigger's name, which plays for
	/// one second (names hash without case: the game names its states after their triggers). Before any trigger it rests
	/// in the state its scene sets (m_State, none unless set).
	/// </summary>
	public class Animator : Behaviour
	{
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		string m_State = null;
		int m_TriggeredState;
		float m_StateStartTime;

		public static int StringToHash(string name)
		{
			int hash = 0;
			foreach (char c in name.ToLowerInvariant())
			{
				hash = hash * 31 + c;
			}
			return hash;
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			m_Triggers.Add(id);
			m_TriggeredState = id;
			m_StateStartTime = Time.time;
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			m_Triggers.Remove(id);
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			m_Bools[id] = value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			int state = m_TriggeredState != 0 ? m_TriggeredState : m_State == null ? 0 : StringToHash(m_State);
			return new AnimatorStateInfo { shortNameHash = state, normalizedTime = state == 0 ? 0f : Time.time - m_StateStartTime };
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }

		public float normalizedTime { get; internal set; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }

		public bool Play()
		{
			return clip != null;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public bool loop { get; set; }

		public float volume { get; set; } = 1f;

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public void Play()
		{
		}

		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool loop
			{
				get { return m_System.m_Loop; }
				set { m_System.m_Loop = value; }
			}
		}

		bool m_Loop = true;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public bool isPlaying { get; private set; }

		public bool isStopped
		{
			get { return !isPlaying; }
		}

		public void Play(bool withChildren = true)
		{
			isPlaying = true;
		}
	}

	public class Camera : Behaviour
	{
		public float aspect { get; set; } = 16f / 9f;

		public float orthographicSize { get; set; } = 5f;

		public RenderTexture targetTexture { get; set; }

		public void Render()
		{
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 origin = transform.position;
			return new Vector3(origin.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, origin.y + (position.y - 0.5f) * 2f * orthographicSize, origin.z + position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }

		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;

		public bool interactable { get; set; } = true;

		public bool blocksRaycasts { get; set; } = true;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		public Material material { get; set; }

		public Material sharedMaterial { get; set; }

		public Material[] materials { get; set; } = new Material[0];
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth { get; set; }

		public float endWidth { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; }

		public TextAlignment alignment { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
	}

	public class PolygonCollider2D : Collider2D
	{
		Vector2[] m_Path = new Vector2[0];

		// The world-space box around the path's points.
		public Bounds bounds
		{
			get
			{
				if (m_Path.Length == 0)
				{
					return new Bounds { center = transform.position };
				}
				Vector3 min = transform.TransformPoint(m_Path[0]), max = min;
				foreach (Vector2 point in m_Path)
				{
					Vector3 p = transform.TransformPoint(point);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds { center = (min + max) / 2f, size = max - min };
			}
		}

		public void SetPath(int index, Vector2[] points)
		{
			m_Path = points;
		}
	}

	public static class Physics
	{
		// The active, enabled box colliders on a layer of the mask whose world box overlaps the asked one (both taken axis-aligned).
		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask)
		{
			int count = 0;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				Vector3 boxCenter = box.transform.TransformPoint(box.center);
				Vector3 boxHalfExtents = Vector3.Scale(box.size, box.transform.lossyScale) / 2f;
				if (count < results.Length && box.enabled && (mask & 1 << box.gameObject.layer) != 0
					&& Mathf.Abs(boxCenter.x - center.x) <= boxHalfExtents.x + halfExtents.x
					&& Mathf.Abs(boxCenter.y - center.y) <= boxHalfExtents.y + halfExtents.y
					&& Mathf.Abs(boxCenter.z - center.z) <= boxHalfExtents.z + halfExtents.z)
				{
					results[count++] = box;
				}
			}
			return count;
		}
	}
}
