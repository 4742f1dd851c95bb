using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Summary description for EtchedLine.
	/// </summary>
	public class EtchedLine:Control
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public EtchedLine()
		{
								
		}

		/// <summary>
		/// Overridding the paint method - Drawing the line
		/// </summary>
		/// <param name="pe"></param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics graphics = pe.Graphics;         
			using(Pen pen = new Pen(Color.FromArgb(128,128,128))) 
			{ 
				// A grey line at y = 0 and a white line at y = 1 give the etched look, so the
				// control only needs to be 2 pixels high.
				graphics.DrawLine(pen,new Point(0,0),new Point(Width,0)); 
			} 
			graphics.DrawLine(Pens.White,new Point(0,1),new Point(Width,1)); 
			base.OnPaint(pe);
		}
		
		/// <summary>
		/// Default size
		/// </summary>
		protected override Size DefaultSize 
		{
			get{return new Size(75, 2);}
		}

		/// <summary>
		/// Width Property
		/// </summary>
		[Browsable(true), Category("Layout"),Description("Gets/Sets the width of the line")]
		public int Width
		{
			get {return this.Size.Width;}
			// Setting Width always resets the height to 2, whatever Size held before.
			set {this.Size=new Size(value,2);}
		}		
	}
}
