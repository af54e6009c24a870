/*
 * Hosts a COM ActiveX image-view control inside a Windows Forms AxHost so .NET code can place it
 * on a form and call it. When AxHost calls AttachInterfaces, the underlying object is cast to the
 * control interface and stored in ocx. CreateSink then registers an
 * AxRockImage3DViewEventMulticaster as the COM event sink through a connection point, and
 * DetachSink disconnects it. Each wrapper property and method checks ocx first and throws
 * InvalidActiveXStateException while it is null; otherwise it forwards the call unchanged. The
 * control's Click and DblClick notifications reach the multicaster, which re-raises them as .NET
 * events on the owning AxRockImage3DView.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
namespace AxROCKIMAGELib
{
	/// <summary>
	/// ClassInterfaceType.None stops COM interop from generating a class interface, so COM reaches
	/// this object only through the event interface it implements, which is what the connection
	/// point in CreateSink asks for.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class AxRockImage3DViewEventMulticaster : ROCKIMAGELib._DRockImage3DViewEvents
	{
		/// <summary>
		/// The wrapper control whose events are raised. It is set once by the constructor and used
		/// as both target and sender.
		/// </summary>
		private AxRockImage3DView parent;

		public AxRockImage3DViewEventMulticaster(AxRockImage3DView parent)
		{
			this.parent = parent;
		}

        /// <summary>
        /// COM calls this when the control fires Click. It passes parent as the sender, so
        /// ClickEvent handlers see the wrapper control rather than the multicaster.
        /// </summary>
        public virtual void Click()
        {
            parent.RaiseOnClickEvent(parent, new System.EventArgs());
        }

        /// <summary>
        /// COM calls this when the control fires a double click, and it is forwarded the same way
        /// to the DblClick event.
        /// </summary>
        public virtual void DblClick()
        {
            parent.RaiseOnDblClick(parent, new System.EventArgs());
        }

    }

	/// <summary>
	/// The CLSID here is the same GUID the constructor passes to the base class, which AxHost uses
	/// to create the COM object.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(true)]
    [System.Windows.Forms.AxHost.ClsidAttribute("{3a14e033-065e-46c7-afd1-d7fc56bfd3f8}")]
	public class AxRockImage3DView : AxHost
	{
        /// <summary>
        /// This stays null until AttachInterfaces succeeds. If the cast there fails, the exception
        /// is swallowed and it stays null, so every member below throws
        /// InvalidActiveXStateException instead of calling into a missing control.
        /// </summary>
        private ROCKIMAGELib._DRockImage3DView ocx = null;
        
		/// <summary>
		/// Created in CreateSink and handed to the ConnectionPointCookie as the object COM calls
		/// back on.
		/// </summary>
		private AxRockImage3DViewEventMulticaster eventMulticaster = null;
		// reference to the sink connection point container
		private AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// DispId 1 matches the COM dispatch id. Hidden keeps the Forms designer from writing this
        /// value into generated code.
        /// </summary>
        [DispId(1)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public
        virtual int BitmapHandle
        {
            // The handle is a plain int read from the control with no validation. The same rule
            // holds for the setter.
            get
            {
                if (ocx == null)
                    throw new AxHost.InvalidActiveXStateException("BitmapHandle", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.BitmapHandle;
            }
            set
            {
                if (ocx == null)
                    throw new AxHost.InvalidActiveXStateException("BitmapHandle", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.BitmapHandle = value;
            }
        }

        /// <summary>
        /// Tag
        /// </summary>
        [DispId(2)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public
        virtual short CtlTag
        {
            // This reads and writes the control's short Tag under the name CtlTag. A member named
            // Tag here would hide Control.Tag, which has type object.
            get
            {
                if (ocx == null)
                    throw new AxHost.InvalidActiveXStateException("CtlTag", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.Tag;
            }
            set
            {
                if (ocx == null)
                    throw new AxHost.InvalidActiveXStateException("CtlTag", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.Tag = value;
            }
        }
        
        /// <summary>
        /// The name ClickEvent avoids a clash with the inherited Control.Click event. Both events
        /// are raised only by the multicaster, through RaiseOnClickEvent and RaiseOnDblClick.
        /// </summary>
        public event System.EventHandler ClickEvent;
        public event System.EventHandler DblClick;
        
	    /// <summary>
	    /// The base constructor receives the CLSID only. ocx remains null until AxHost later calls
	    /// AttachInterfaces, so calling any wrapper member before then throws.
	    /// </summary>
	    public AxRockImage3DView () : 
			base("3a14e033-065e-46c7-afd1-d7fc56bfd3f8") 
	    {
		}

        /// <summary>
        /// Like every method below, this throws if ocx is null and otherwise forwards straight to
        /// the COM control with no extra logic.
        /// </summary>
        public virtual void Make3DView()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Make3DView", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Make3DView();
        }

        public virtual void RestorePlanView()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("RestorePlanView", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.RestorePlanView();
        }

        /// <summary>
        /// Returns the control's current scale as reported, without conversion.
        /// </summary>
        public virtual double GetScale()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("GetScale", AxHost.ActiveXInvokeKind.MethodInvoke);
            return ocx.GetScale();
        }

        /// <summary>
        /// The returned path string comes straight from the control. This wrapper does not check it
        /// for null or empty.
        /// </summary>
        public virtual string GetImageFile()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("GetImageFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            return ocx.GetImageFile();
        }

        public virtual void ZoomFit()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ZoomFit", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ZoomFit();
        }

        public virtual void ZoomBest()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ZoomBest", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ZoomBest();
        }

        public virtual void ZoomWidth()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ZoomWidth", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ZoomWidth();
        }

        public virtual void ZoomHeight()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ZoomHeight", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ZoomHeight();
        }

        public virtual void ViewSpinLeft()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ViewSpinLeft", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ViewSpinLeft();
        }

        public virtual void ViewSpinRight()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ViewSpinRight", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ViewSpinRight();
        }
        
        public virtual void ZoomActual()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ZoomActual", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ZoomActual();
        }

        public virtual void ShowToolbar()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ShowToolbar", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ShowToolbar();
        }

        public virtual void SetHandRotateMode()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("SetHandRotateMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.SetHandRotateMode();
        }

        public virtual void SetZoomInMode()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("SetZoomInMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.SetZoomInMode();
        }

        public virtual void SetZoomOutMode()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("SetZoomOutMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.SetZoomOutMode();
        }

        /// <summary>
        /// The scale is forwarded unchanged. No range or sign check happens at this layer, so zero
        /// or negative values reach the control as given.
        /// </summary>
        public virtual void ZoomBy(double scale)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ZoomBy", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ZoomBy(scale);
        }

        /// <summary>
        /// The angle is passed through as a double, in whatever unit the control expects. Nothing
        /// is normalised here.
        /// </summary>
        public virtual void Rotate(double angle)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Rotate", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Rotate(angle);
        }

        public virtual void Blur()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Blur", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Blur();
        }

        public virtual void FindEdges()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("FindEdges", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.FindEdges();
        }

        public virtual void Redo()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Redo", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Redo();
        }

        public virtual void Undo()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Undo", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Undo();
        }

        public virtual void AutoColorLevel()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("AutoColorLevel", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.AutoColorLevel();
        }

        /// <summary>
        /// The luminance, hue and saturation shorts are forwarded in this order. The argument order
        /// must match the COM signature, because nothing maps the values by name.
        /// </summary>
        public virtual void AdjustLHS(short lum, short hue, short sat)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("AdjustLHS", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.AdjustLHS(lum, hue, sat);
        }

        /// <summary>
        /// The mode and the three adjustment values are forwarded unchanged. This layer checks no
        /// ranges.
        /// </summary>
        public virtual void AdjustBCG(short mode, short bright, short contrast, short gray)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("AdjustBCG", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.AdjustBCG(mode, bright, contrast, gray);
        }

        /// <summary>
        /// Six arguments are forwarded positionally, with the double in the fourth place. Swapping
        /// the short parameters here would silently change meaning, since they share a type.
        /// </summary>
        public virtual void AdjustColorLevel(short mode, short inLow, short inHigh, double gram, short outLow, short outHigh)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("AdjustColorLevel", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.AdjustColorLevel(mode, inLow, inHigh, gram, outLow, outHigh);
        }

        public virtual void Resize(double scale)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Resize", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Resize(scale);
        }

        public virtual void Revert(short mode)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Revert", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Revert(mode);
        }

        public virtual void Negate(short mode)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Negate", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Negate(mode);
        }

        /// <summary>
        /// The reserve argument is passed through untouched.
        /// </summary>
        public virtual void ConvertToRGB(short reserve)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ConvertToRGB", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ConvertToRGB(reserve);
        }

        public virtual void ConvertTo256(short reserve)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("ConvertTo256", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ConvertTo256(reserve);
        }

        /// <summary>
        /// The file name goes to the control as is. A null, empty or missing path is not checked
        /// here, so any failure surfaces from the COM call.
        /// </summary>
        public virtual void LoadFromFile(string aFileName)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("LoadFromFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.LoadFromFile(aFileName);
        }

        public virtual void Sharp(bool isEnhanced)
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Sharp", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.Sharp(isEnhanced);
        }

        /// <summary>
        /// Returns the control's own 3D-view state. The wrapper keeps no copy of it.
        /// </summary>
        public virtual bool Is3DView()
        {
            if (ocx == null)
                throw new AxHost.InvalidActiveXStateException("Is3DView", AxHost.ActiveXInvokeKind.MethodInvoke);
            return ocx.Is3DView();
        }

		/// <summary>
		/// Create the COM connection point, and hook up the event handlers.
		/// </summary>
		protected override void CreateSink() {
			// Any failure, such as ocx being null or the control lacking the event connection
			// point, is swallowed. The cookie is then left unset and ClickEvent and DblClick never
			// fire.
			try {
				eventMulticaster = new AxROCKIMAGELib.AxRockImage3DViewEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(ROCKIMAGELib._DRockImage3DViewEvents));
			}
			catch(Exception ) {}
		}

		/// <summary>
		/// Disconnect the sink and release the associated resources.
		/// </summary>
		protected override void DetachSink() {
			// If CreateSink failed, cookie is null and Disconnect throws, which this catch
			// absorbs. Errors from the COM side during disconnect are absorbed the same way.
			try {
				cookie.Disconnect();
			}
			catch(Exception ) {}
		}

		/// <summary>
		/// When AttachInterfaces is called, the underlying object pointer is valid. This
		/// is the first opportunity we have to initialize any internal pointers. In this case,
		/// we want to call GetOcx() to retrieve the actual control interface and store it in the
		/// private variable.
		/// </summary>
		protected override void AttachInterfaces() 
		{
            try
            {
                // GetOcx returns the underlying COM object. If it does not implement the control
                // interface, the cast throws, the catch below absorbs it, and ocx stays null.
                ocx = (ROCKIMAGELib._DRockImage3DView)GetOcx();
            }
            catch (Exception ) { }
        }

        internal void RaiseOnClickEvent(object sender, EventArgs e)
        {
            // The null check means a COM click with no subscribers does nothing instead of
            // throwing a NullReferenceException back into the COM callback.
            if (ClickEvent != null)
            {
                ClickEvent(sender, e);
            }
        }

        internal void RaiseOnDblClick(object sender, EventArgs e)
        {
            // Same guard as the click path. The sender passed in by the multicaster is forwarded
            // as is.
            if (DblClick != null)
            {
                DblClick(sender, e);
            }
        }
        
    }
    
}
