/*
 * One navigation history entry, holding the identifier, load source, path, and data for
 * UIBase.SetData.
 */
using UnityEngine;

public class ScreenTraceClass
{
	public string Identifier = string.Empty;

	public bool IsLoadFromResources;

	public string Path;

	public object Data;
}
