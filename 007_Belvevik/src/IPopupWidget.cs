/// <summary>
/// The content of a PopupWindow. The window instantiates the widget's prefab (args[0]), passes it
/// all the args, and then asks it how to dress the frame: background height (0 keeps the default),
/// close button, side image (path, grey scale) and glow.
/// </summary>
public interface IPopupWidget
{
	void SetData(params object[] args);

	float GetBgHeight();

	bool ShowCloseButton();

	bool ShowImage();

	string GetTexturePath();

	bool IsImageGrayScale();

	bool ShowGlow();
}
