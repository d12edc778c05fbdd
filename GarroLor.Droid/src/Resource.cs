namespace GarroLor.Droid
{
	/// <summary>
	/// AUTO-GENERATED Resource class. DO NOT EDIT!
	/// </summary>
	public partial class Resource
	{
		static Resource ()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
		}
	}
}
