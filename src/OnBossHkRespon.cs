/// <summary>
/// Battle event callback; what sender and data hold depends on the event (often both null).
/// </summary>
public delegate void OnBossHkRespon(object sender, object data);
