// a music style
public class SoundPack {
	public string packName;
}
