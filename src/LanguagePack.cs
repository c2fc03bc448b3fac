// the strings of one language
public class LanguagePack {
	public string languageName;
}
