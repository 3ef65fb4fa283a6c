namespace Framework
{
	/// <summary>
	/// 资源类型，由扩展名决定（见 ResTypeUtil）
	/// </summary>
	public enum ResType
	{
		AssetBundle,
		Texture,
		Text,
		Prefab,
		Material,
		Bytes,
		AudioClip,
		VideoClip
	}
}
