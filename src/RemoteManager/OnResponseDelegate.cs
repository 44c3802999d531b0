// data: the AMFResponse on success, the error text on failure
public delegate void OnResponseDelegate(object data);
