// Stand-in for the LitJson library: only the 2 types that the first commit's LitJson fragments (src/LitJson)
// name. Nothing else in the game uses LitJson, so they carry no behaviour.
namespace LitJson
{
	public interface IJsonWrapper { }
	public class JsonWriter { }
}
