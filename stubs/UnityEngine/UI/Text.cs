// Stand-in for UnityEngine.UI.Text (engine): the string a label shows; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string value = "";

		public virtual string text
		{
			get => value;
			set => this.value = value ?? "";
		}
	}
}
