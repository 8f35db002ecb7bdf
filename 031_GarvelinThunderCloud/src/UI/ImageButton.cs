/*
 * Paints a button from one horizontal strip image cut into equal frames, and picks the frame from
 * _buttonState: 0 normal, 1 pressed or depressed, 2 hover, 3 disabled, with optional focus and
 * default overlays at 4 and 5. The mouse handlers move that state between Default, Hover and
 * Pressed. Hit tests use the alpha of frame 0, so transparent pixels do not count as the button.
 * OnEnabledChanged switches to Disabled or Default. UpdateButtonState invalidates the control only
 * when the state actually changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Garvelin.ThunderCloud.UI
{
	public class ImageButton : System.Windows.Forms.Button
	{
		#region ButtonState enum

		internal enum ButtonState
		{
			Default = 0,
			Pressed,
			Hover,
			Disabled,
			Depressed
		}

		#endregion //ButtonState enum

		#region Attributes

		Bitmap _bitmapButton;
		int _iButtonWidth;
		int _iButtonHeight;
		int _iBitmapButtonNumber;

		/// <summary>
		/// _bCanClick marks a left press that began on the image. _bMouseOver records that the
		/// pointer is over opaque pixels, so Hover is entered once per visit.
		/// </summary>
		private ButtonState _buttonState;
		bool _bCanClick;
		bool _bMouseOver;
        bool _bDepressed;

		#endregion //Attributes

		public ImageButton()
		{
			this.BackColor = Color.Transparent;
			this.FlatStyle = FlatStyle.Flat;

			this.SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true );

			_bitmapButton = null;
			_iButtonWidth = 0;
			_iButtonHeight = 0;
			_iBitmapButtonNumber = 4;  //The default button has 4 images for the different states.

			_buttonState = ButtonState.Default;
			_bCanClick = false;  
			_bMouseOver = false;
		}

		#region Properties

		public Image ButtonImage
		{
			get { return _bitmapButton; }
			set	{ SetButtonImage( value ); }
		}

		public int ButtonImageNumber
		{
			get { return _iBitmapButtonNumber; }
			set	
			{ 
				_iBitmapButtonNumber = value; 
				CalculateImageSize();
			}
		}

		public int ButtonWidth
		{
			get { return _iButtonWidth; }
		}

		public int ButtonHeight
		{
			get { return _iButtonHeight; }
		}

        /// <summary>
        /// Setting false returns the state to Default even on a disabled button; Disabled comes
        /// back only through the next Enabled change.
        /// </summary>
        public bool Depressed
        {
            get { return _bDepressed; }
            set 
            { 
                _bDepressed = value;
                if (value) _buttonState = ButtonState.Depressed;
                else _buttonState = ButtonState.Default;
            }
        }
		#endregion //Properties

		#region Hide Properties from Designer

		[System.ComponentModel.Browsable( false )]
		public new Image BackgroundImage
		{
			get { return null; }
			set { base.BackgroundImage = value; }
		}
		[System.ComponentModel.Browsable( false )]
		public new Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		[System.ComponentModel.Browsable( false )]
		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}
		#endregion //Hide Properties from Designer
		
		/// <summary>
		/// A null image is ignored and the previous strip is kept. An image that is not a Bitmap is
		/// copied into a new Bitmap, while a Bitmap is stored as given and is disposed together
		/// with this button.
		/// </summary>
		public void SetButtonImage( Image image )
		{
			if( image != null )
			{
				Bitmap bitmapImage = null;
				if( image.GetType() != typeof( System.Drawing.Bitmap ) )
					bitmapImage = new Bitmap(image);
				else
					bitmapImage = image as Bitmap;
				_bitmapButton = bitmapImage;
				CalculateImageSize();
			}
		}

		private void CalculateImageSize()
		{
				if( _bitmapButton == null ) return;
				// Each frame is the strip width divided by the frame count; for example, a 60x15
				// strip with 4 frames gives 15x15, and the control is resized to one frame. A
				// frame count of zero throws DivideByZeroException once an image is set.
				_iButtonWidth = _bitmapButton.Width / _iBitmapButtonNumber;
				_iButtonHeight = _bitmapButton.Height;
				this.Size = new Size( _iButtonWidth, _iButtonHeight );
		}
		
		private int GetButtonIndex()
		{
			ButtonState buttonState = _buttonState;
			int iButtonIndex = 0;

			switch( buttonState )
			{
				case ButtonState.Default:
                    // Any unlisted state falls through to frame 0.
                    // Depressed also shows frame 1 while the state is Default and the flag is set.
                    if (_bDepressed) iButtonIndex = 1;
                    else iButtonIndex = 0;
					break;
				case ButtonState.Depressed:
				case ButtonState.Pressed:
					iButtonIndex = 1;
					break;
				case ButtonState.Hover:
					iButtonIndex = 2;
					break;
				case ButtonState.Disabled:
					iButtonIndex = 3;
					break;
			}

			return iButtonIndex;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( _bitmapButton != null ) _bitmapButton.Dispose();			
			}
			base.Dispose( disposing );
		}

		#region OnPaint

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// The background is painted first, so clear pixels in the frame show it.
			base.OnPaintBackground (e);

			if( _bitmapButton == null )
			{
				Brush brush = new System.Drawing.Drawing2D.HatchBrush(  System.Drawing.Drawing2D.HatchStyle.DiagonalCross, Color.Black, Color.Transparent );

				e.Graphics.FillRectangle(brush, this.ClientRectangle );

				brush.Dispose();

				Pen pen = new Pen( Color.White, 2 );

				e.Graphics.DrawRectangle(pen, this.ClientRectangle );

				pen.Dispose();
				
				return;
			}

			int iButtonIndex = GetButtonIndex();

			// The frame and any overlays are composed in an off-screen bitmap, which is then
			// copied to the screen in one draw.
			Bitmap bufferImage = new Bitmap( ButtonWidth, ButtonHeight );
			Graphics g = Graphics.FromImage( bufferImage );
			
			Rectangle destinationRect = new Rectangle( 0,0, ButtonWidth, ButtonHeight);
			Rectangle sourceRect = new Rectangle( 0, 0, ButtonWidth, ButtonHeight );
			// Frame n starts n frame widths from the left edge; with 15-pixel frames, Hover (index
			// 2) reads from x = 30.
			sourceRect.X = iButtonIndex * ButtonWidth;
			
			g.DrawImage( _bitmapButton, destinationRect, sourceRect, GraphicsUnit.Pixel );

			// A strip with more than four frames carries overlays drawn on top: frame 4 while the
			// button has focus, and frame 5 while it is the default button.
			if( _iBitmapButtonNumber > 4 ) 
			{
				if( this.Focused )
				{
					sourceRect.X = 4*ButtonWidth;
					g.DrawImage( _bitmapButton, destinationRect, sourceRect, GraphicsUnit.Pixel );  //Transparent over the The Button.	
				}
				if( this.IsDefault )
				{
					sourceRect.X = 5*ButtonWidth;
					g.DrawImage( _bitmapButton, destinationRect, sourceRect, GraphicsUnit.Pixel );  //Transparent over the The Button.	
				}
			} 
			
			// Only the clip rectangle is copied, with the same coordinates for source and target,
			// because the buffer has the size of one frame, as does the control.
			e.Graphics.DrawImage( bufferImage, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel );
			
			g.Dispose();
			bufferImage.Dispose();
		}

		#endregion //OnPaint

		#region OnEnabledChanged

		protected override void OnEnabledChanged(EventArgs ea)
		{
			base.OnEnabledChanged(ea);

			// Whatever the mouse state, enabling always sets Default and disabling sets Disabled;
			// Invalidate then repaints the matching frame.
			if( this.Enabled )
			{
				_buttonState = ButtonState.Default;
			}
			else
			{
				_buttonState = ButtonState.Disabled;
			}
			this.Invalidate();
		}

		#endregion //OnEnabledChanged

		#region MouseStuff
		#region OverButtonImage
		bool OverButtonImage()
		{
			Point p = this.PointToClient( Control.MousePosition );
			return OverButtonImage( p.X, p.Y );
		}
		bool OverButtonImage( int iX, int iY )
		{
			if( ClientRectangle.Contains( iX, iY ) )
			{
				if( _bitmapButton == null ) return true;  //Always return true if the button image is not set. So user can interact with Button.

				bool bFound = false;
				// The locked area is one whole frame. It is always taken
				// from frame 0, so the shape is assumed to be the same in every frame.
				Rectangle rect = Rectangle.FromLTRB( 0, 0, ButtonWidth, ButtonHeight );
			
				BitmapData bitmapData = _bitmapButton.LockBits( rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb );

				// Assumes 32bpp ARGB, with 4 bytes per pixel and rows Stride bytes apart. Points
				// on the last row or column lie inside the locked area.
				int pixelArgb = Marshal.ReadInt32( bitmapData.Scan0, bitmapData.Stride * iY + 4 * iX );
				Color color = Color.FromArgb( pixelArgb );

				// A pixel counts as part of the button only if its alpha is above 10, so
				// near-transparent corners do not react to the mouse.
				if( color.A > 10 ) bFound = true;
			
				_bitmapButton.UnlockBits( bitmapData );

				return bFound;
			}
			
			return false;		
		}

		#endregion //OverButtonImage

		#region UpdateButtonState

		void UpdateButtonState( ButtonState bState )
		{
			// Repaints only on a real change, so repeated mouse moves within one state cause no
			// redraw.
			if( bState != _buttonState )
			{
				_buttonState = bState;
				this.Invalidate();
			}
		}

		#endregion //UpdateButtonState

		protected override void OnClick( EventArgs ea )
		{
			// Unless the button is disabled, a click drops the pressed look: capture is released
			// and the state becomes Hover or Default, depending on where the pointer is.
			// base.OnClick runs in every case.
			if( _buttonState != ButtonState.Disabled)
			{
				Capture = false;
				_bCanClick = false;
				if( OverButtonImage() )
				{
					UpdateButtonState( ButtonState.Hover );
				}
				else
				{
					UpdateButtonState( ButtonState.Default );
				}
			}
			base.OnClick (ea);
		}

		#region MouseEnter

		/// <summary>
		/// The override is empty, so the MouseEnter event is not raised from here. Hover is entered
		/// instead from OnMouseMove, through MouseEnter, once the pointer is over opaque pixels.
		/// </summary>
		protected override void OnMouseEnter(EventArgs ea)
		{
		}
		void MouseEnter()
		{
			if( !_bMouseOver )
			{
				OnMouseEnter( EventArgs.Empty );
				_bMouseOver = true;

				UpdateButtonState( ButtonState.Hover );
			}
		}
		#endregion //MouseEnter

		#region MouseLeave

		protected override void OnMouseLeave(EventArgs ea)
		{
			MouseLeave();
		}
		/// <summary>
		/// Runs both when the pointer leaves the control and when OnMouseMove finds it over
		/// transparent pixels; a Disabled state is left as it is.
		/// </summary>
		void MouseLeave()
		{
			if( _bMouseOver )
			{
				Cursor.Current = Cursors.Default;
				_bMouseOver = false;
				_bCanClick = false;
				if( _buttonState != ButtonState.Disabled )
				{
					UpdateButtonState( ButtonState.Default );
				}		
			}
		}

		#endregion //MouseLeave

		protected override void OnMouseDown(MouseEventArgs mea)
		{
			base.OnMouseDown (mea);

			// Only a left press on an opaque pixel arms the click and shows the pressed frame.
			if( OverButtonImage(mea.X, mea.Y) && mea.Button == MouseButtons.Left )
			{
				_bCanClick = true;
				UpdateButtonState( ButtonState.Pressed );
			}
		}

		

		protected override void OnMouseMove(MouseEventArgs mea)
		{
			base.OnMouseMove (mea);

			if( OverButtonImage( mea.X, mea.Y ) )
			{
				MouseEnter();
				if( Cursor.Current != Cursors.Hand )
				{
					Cursor.Current = Cursors.Hand;
				}

				// Trace of a drag: press, move onto a transparent pixel (MouseLeave sets Default
				// and clears _bCanClick), then move back (MouseEnter sets Hover). Because capture
				// is still held, the state returns to Pressed.
				if( _buttonState == ButtonState.Hover && Capture && !_bCanClick )
				{
					_bCanClick = true;
					UpdateButtonState( ButtonState.Pressed );
					return;
				}
			}
			else
			{
				if( Cursor.Current != Cursors.Default )
				{
					Cursor.Current = Cursors.Default;
				}
				MouseLeave();
			}
			
		}

		#endregion //MouseStuff
	}
}
