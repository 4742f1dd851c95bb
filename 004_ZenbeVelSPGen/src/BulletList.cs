using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace ZenbeVel.SPGen
{
	/// <summary>
	///  Creates a bulleted list.
	/// </summary>

	public class BulletList : Label
	{
		private StringCollection sc_list;
		private char bullet = '\x2022';
	
		public BulletList()
		{
			// Items always returns this same collection and the designer serializes its contents
			// in place, so it is created once here and never replaced.
			sc_list = new StringCollection();			
		}
	
		[Browsable(true),Category("Appearance"),Description("A collection of items to appear with a bullet"),
		Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual StringCollection Items 
		{
			get 
			{
				return sc_list;
			}
		}
	
		[Browsable(true),Category("Appearance"),Description("Gets/Sets the character that will be displayed before each bulleted item"),DefaultValue('\x2022')]
		public virtual char BulletCharacter 
		{
			get	{return bullet;}
			set	{bullet = value;}
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
			Graphics g = e.Graphics;
	
			PointF currPoint = new PointF(0f, 0f);
		
			using (Brush brush = new SolidBrush(this.ForeColor)) 
			{		
				StringFormat stringFormat = StringFormat.GenericTypographic;										
				SizeF stringDimensions = g.MeasureString(this.Text , this.Font);
		
				g.DrawString(this.Text , this.Font, brush, currPoint, stringFormat);
				string bulletString;
				foreach (string outputString in sc_list) 
				{
					// An empty item still takes a row, because the bullet and space are always
					// drawn.
					bulletString = BulletCharacter + " " + outputString;
					// Each row moves down by the height of the string drawn before it: first Text,
					// then each bullet line. For example, a 15 px header puts the first bullet at
					// Y = 15, and a 13 px bullet puts the next one at Y = 28.
					currPoint.Y += stringDimensions.Height;
					stringDimensions = g.MeasureString(bulletString, this.Font);		    		
					Trace.WriteLine(currPoint.ToString());
					g.DrawString(bulletString, this.Font, brush, currPoint, stringFormat);				
				}
			}
		}
	}
}
