// Blank placeholder for missing art: the picture that pictureBox1 shows is not in the project,
// so LORLANIA gives an empty image of the box's size.
namespace WS10MS03A.Properties
{
    internal class Resources
    {
        internal static System.Drawing.Bitmap LORLANIA
        {
            get { return new System.Drawing.Bitmap(185, 77); }
        }
    }
}
