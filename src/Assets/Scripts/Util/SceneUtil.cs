using UnityEngine;

/// <summary>
///  Helpers for finding and arranging objects in the scene hierarchy
/// </summary>
public class SceneUtil
{
	// Finds an active object anywhere in the scene by name
	public static GameObject FindGameObject(string strName, bool bMustExist)
	{
		GameObject obj = GameObject.Find(strName);

		if (bMustExist)
		{
			DebugUtil.Assert(obj != null, "SceneUtil.FindGameObject() - '" + strName + "' not found!");
		}

		return obj;
	}

	// Finds a descendant of parent (at any depth, active or not) by name
	public static GameObject FindChildGameObject(GameObject parent, string strName, bool bMustExist = true)
	{
		GameObject obj = null;

		if (parent != null)
		{
			Transform child = FindChildRecursive(parent.transform, strName);
			if (child != null)
			{
				obj = child.gameObject;
			}
		}

		if (bMustExist)
		{
			DebugUtil.Assert(obj != null, "SceneUtil.FindChildGameObject() - '" + strName + "' not found under '" + (parent != null ? parent.name : "null") + "'!");
		}

		return obj;
	}

	private static Transform FindChildRecursive(Transform parent, string strName)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			if (child.name == strName)
			{
				return child;
			}

			Transform found = FindChildRecursive(child, strName);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	// Is child the same object as parent, or somewhere below it?
	public static bool CheckIfIsChildRecursive(GameObject parent, GameObject child)
	{
		if (parent == null || child == null)
		{
			return false;
		}

		Transform current = child.transform;
		while (current != null)
		{
			if (current == parent.transform)
			{
				return true;
			}
			current = current.parent;
		}

		return false;
	}

	// The combined world bounds of every renderer on the object and its children
	public static Bounds GetRenderBoundsRecursive(GameObject root)
	{
		Bounds bounds = new Bounds(root.transform.position, Vector3.zero);
		bool bFirst = true;

		Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in renderers)
		{
			if (bFirst)
			{
				bounds = rend.bounds;
				bFirst = false;
			}
			else
			{
				bounds.Encapsulate(rend.bounds);
			}
		}

		return bounds;
	}

	// Attaches obj to parent keeping its local position, rotation and scale as they were
	public static void ParentPreservingLocalTransform(GameObject obj, Transform parent)
	{
		Vector3 vLocalPos = obj.transform.localPosition;
		Quaternion qLocalRot = obj.transform.localRotation;
		Vector3 vLocalScale = obj.transform.localScale;

		obj.transform.parent = parent;

		obj.transform.localPosition = vLocalPos;
		obj.transform.localRotation = qLocalRot;
		obj.transform.localScale = vLocalScale;
	}

	public static void RecursiveSetActive(GameObject obj, bool bActive)
	{
		if (obj == null)
		{
			return;
		}

		obj.SetActive(bActive);

		for (int i = 0; i < obj.transform.childCount; ++i)
		{
			RecursiveSetActive(obj.transform.GetChild(i).gameObject, bActive);
		}
	}

	// Activates or deactivates the named child of the named scene object, if both are there
	public static void SetActive(string strRootName, string strChildName, bool bActive)
	{
		GameObject root = FindGameObject(strRootName, false);
		if (root == null)
		{
			return;
		}

		GameObject child = FindChildGameObject(root, strChildName, false);
		if (child != null)
		{
			child.SetActive(bActive);
		}
	}

	public static void SetX(GameObject obj, float fX)
	{
		Vector3 vPos = obj.transform.localPosition;
		vPos.x = fX;
		obj.transform.localPosition = vPos;
	}

	public static void SetY(GameObject obj, float fY)
	{
		Vector3 vPos = obj.transform.localPosition;
		vPos.y = fY;
		obj.transform.localPosition = vPos;
	}
}
