/// <summary>
/// Run once the save data has loaded.
/// </summary>
public delegate void OnInitializedCallback();
