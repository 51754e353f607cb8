using UnityEngine;

public class RequestRegistLocalNotification {

	public RequestRegistLocalNotification () {}

	public static void RegistNotification ()
	{
		#if UNITY_IPHONE
		//添加iOS的推送权限
		bool result = TabTale.Plugins.IOS.iOSNativeFunctionPlugin.IPhoneRequestNotification();		
		#endif
	}
}
