/*
 * Searches a GameObject's hierarchy depth-first and returns the first match, or null if there is
 * none. An object is checked before its children, and children are checked in index order. A match
 * can be by object name, by component type, or by material name on a MeshRenderer.
 */
using UnityEngine;

public static class GALRINIA_GameObjectExtensions
{
    public static GameObject FindInChildren( this GameObject rObj, string sObjName )
    {
        if( rObj.name == sObjName )
        {
            return rObj;
        }

        for( int i = 0; i < rObj.transform.childCount; i++ )
        {
            GameObject rChildObj = FindInChildren( rObj.transform.GetChild(i).gameObject, sObjName );
            if( rChildObj != null )
            {
                return rChildObj;
            }
        }

        return null;
    }

    /// <summary>
    /// An object that matches the name but has no T component yields null, and the search does not
    /// go on to other objects with the same name.
    /// </summary>
    public static T FindInChildrenAs< T >( this GameObject rObj, string sObjName ) where T : Component
    {
        T rRetComp = null;

        GameObject rTargetObj = FindInChildren(rObj, sObjName);
        if( rTargetObj != null )
        {
            rRetComp = rTargetObj.GetComponent<T>();
        }

        return rRetComp;
    }
    
    /// <summary>
    /// Returns the first T found in depth-first order, starting with rObj itself.
    /// </summary>
    public static T FindInChildrenAs< T >( this GameObject rObj ) where T : Component
    {
        T rRetComp = null;
        
        rRetComp = rObj.GetComponent<T>();
        if( rRetComp == null )
        {
            for( int i = 0; i < rObj.transform.childCount; i++ )
            {
                rRetComp = FindInChildrenAs<T>( rObj.transform.GetChild(i).gameObject );
                if( rRetComp != null )
                {
                    break;
                }
            }
        }

        return rRetComp;
    }

	public static Material FindMaterialInChildren( this GameObject rObj, string sMatName )
	{
		MeshRenderer rRenderer = rObj.GetComponent<MeshRenderer>();
		if( rRenderer != null )
		{
			// Renderer.materials gives this renderer's own material instances, so changes to the
			// returned material affect only this renderer.
			Material[] rObjMats = rRenderer.materials;
			foreach( Material rMat in rObjMats )
			{
				if( rMat.name == sMatName )
				{
					return rMat;
				}
			}
		}
		
		// Try to find recursively...
		for( int i = 0; i < rObj.transform.childCount; i++ )
		{
			Material rMat = FindMaterialInChildren( rObj.transform.GetChild(i).gameObject, sMatName );
			if( rMat != null )
			{
				return rMat;
			}
		}
		
		return null;
	}

}
