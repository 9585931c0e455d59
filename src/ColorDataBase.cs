/*
 * Keeps a list of named colors that is loaded from and saved to the "Data/CDB_Resource" asset
 * through a serializable copy, which stores each color as separate r, g, b and a bytes. Load falls
 * back to an empty resource when the asset load returns null and then rebuilds DataBase from it.
 * Save first copies DataBase back into Resource and then writes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColorDataBase
{
	public List< ColorData > DataBase ;		// ゲーム内で使われるデーターベース
	public CDB_Resource Resource ;				// 上記データーベースをシリアライズ化したもの

	public ColorDataBase()
	{
	}

	public void Load()
	{
		Resource = TextAssetUtility.OpenAsset<CDB_Resource>("Data/CDB_Resource" );
		if( Resource == null )
		{
			Resource = new CDB_Resource() ;
		}

		ConvertToNative() ;
	}

	public void Save()
	{
		ConvertToResource() ;
		TextAssetUtility.SaveAsset<CDB_Resource>("Data/CDB_Resource", Resource );
	}

	public void ConvertToNative()
	{
		DataBase = new List<ColorData>() ;
		foreach( var resource in Resource.DB )
		{
			var color = new ColorData() ;
			color.name = resource.name ;
			color.color = new Color32( resource.r, resource.g, resource.b, resource.a ) ;
			DataBase.Add( color ) ;
		}
	}

	public void ConvertToResource()
	{
		// The saved list is rebuilt from scratch, so entries removed from DataBase are dropped
		// from the saved data.
		Resource.DB = new List<CD_Resource>() ;
		foreach( var data in DataBase )
		{
			var res = new CD_Resource() ;
			res.name = data.name ;
			res.r = data.color.r ;
			res.g = data.color.g ;
			res.b = data.color.b ;
			res.a = data.color.a ;
			Resource.DB.Add( res ) ;
		}
	}
}

public class ColorData
{
	public string name ;
	public Color32 color;

	public ColorData()
	{
		name = string.Empty ;
		// Defaults to opaque black (alpha 255) with an empty name.
		color = new Color32(0,0,0,255) ;
	}
}

/// <summary>
/// リソースセーブ用データ
/// </summary>
[Serializable]
public class CDB_Resource
{
	public List< CD_Resource > DB = new List< CD_Resource >() ;
}
