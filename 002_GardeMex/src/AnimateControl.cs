/*
 * Plays an animation by copying one frame-wide slice of a horizontal strip bitmap onto the control
 * at each timer tick. StartAnimation derives the frame count from the strip width and starts the
 * timer. Each tick advances the frame and wraps to frame 0, counting a finished loop each time it
 * wraps, until the requested loop count is reached. Drawing goes straight through a Graphics made
 * once in the constructor, not through a paint handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GardeMex
{
	/// <summary>
	/// Plays a horizontal strip of equally wide frames as an animation.
	/// </summary>
	public partial class AnimateControl : System.Windows.Forms.UserControl
	{
		private Bitmap bitmap;
		private int frameWidth;
		private int frameHeight;
		private int loopCount;
		private int loopCounter;
		private int frameCount;
		private int currentFrame;
		private Graphics graphics;
		private Timer fTimer;

		public System.Drawing.Bitmap Bitmap
		{
			set{bitmap=value;}
			get{return bitmap;}
		}

		public AnimateControl()
		{
			
			InitializeComponent();
			this.graphics = this.CreateGraphics();
			this.fTimer=new Timer ();
			this.fTimer.Tick+=new System.EventHandler(this.timer1_Tick);
			
		}

		public AnimateControl(int frWidth,System.Drawing.Bitmap image)
		{
			InitializeComponent();
			this.graphics=this.CreateGraphics();
			this.fTimer=new Timer();
			this.fTimer.Tick+=new System.EventHandler(this.timer1_Tick);
			bitmap=image;
			frameWidth=frWidth;
			frameHeight=bitmap.Height;
			this.Size=new System.Drawing.Size(frameWidth,frameHeight);
		}

		/// <summary>
		/// Needs bitmap and frameWidth set first; the parameterless constructor leaves frameWidth
		/// at 0.
		/// </summary>
		public void Init()
		{
			this.currentFrame=0;
			this.Draw(currentFrame);
		}

		private void Draw(int iframe)
		{
			// Frame 2 with 100 px frames copies source columns 200 to 299 to the control's
			// top-left corner.
			int xCor=iframe*frameWidth;
			Rectangle r=new Rectangle(xCor,0,frameWidth,frameHeight);
			this.graphics.DrawImage(this.bitmap,0,0,r,GraphicsUnit.Pixel);
		}

		public void StartAnimation(int frWidth,int DelayInterval,int LoopCount)
		{
			currentFrame=0;
			frameWidth=frWidth;
			loopCount=LoopCount;
			loopCounter=0;
			// Integer division: a 400 px strip with 100 px frames gives 4 frames, and leftover
			// pixels are never shown.
			frameCount=this.bitmap.Width/frameWidth;
			frameHeight=bitmap.Height;
			this.Size=new System.Drawing.Size(frameWidth,frameHeight);
			this.fTimer.Interval=DelayInterval;
			this.fTimer.Enabled=true;
		}

		public void StopAnimation()
		{
			this.fTimer.Enabled=false;
			// Only resets the counter; nothing is redrawn, so the last drawn frame stays on
			// screen.
			this.currentFrame=0;
			
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// A loop count of -1 animates until StopAnimation is called.
			if(this.loopCount==-1)
			{
				this.DrawFrame();
			}
			else
			{
				// With LoopCount 0 the first tick stops the timer without drawing. With 2 and four
				// frames, ticks draw frames 1, 2, 3, 0, 1, 2, 3, 0, and the next tick stops it.
				if(this.loopCount==this.loopCounter)
				{
					this.fTimer.Enabled=false;
				}
				else
				{
					this.DrawFrame();
				}
			}
		}
			
		private void DrawFrame()
		{
			if(this.currentFrame<this.frameCount-1)
			{
				this.currentFrame++;
			}
			else
			{
				this.loopCounter++;
				this.currentFrame=0;
			}
			Draw(currentFrame);
		}
	}
}
