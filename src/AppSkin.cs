// a color scheme the scenes can switch to
public class AppSkin {
	public string skinName;
}
