/*
 * Reads a gravity sensor created by GSensorFactory, keeps a calibration vector stored under a
 * current-user registry key, and turns a reading into two corrected values. The constructor loads
 * the calibration, writing zeros for any missing entries, and fills a 91-row offset table that
 * PointerPosition later indexes using the reading held in gvec. Calibration takes two steps:
 * GSensor_Calibration asks for confirmation and arms a two-second timer, whose tick samples the
 * sensor, stores the sample as the calibration and saves it.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32; 
using Sensors; 

namespace mToolbox
{
    class sensor
    {
        const double _CONST_INCH = 2.54;
        const double _CONST_OFFSET_0_49 = 0.04356;
        const double _CONST_OFFSET_50 = 2.18;
        const double _CONST_OFFSET_51_90 = 0.0545;
        const double _CONST_ANGLE_UNIT = 0.10889;

        public IGSensor HTCSensor = GSensorFactory.CreateGSensor();
        public GVector gvec = new GVector();
        public GVector calibration = new GVector();
        public GVector lastGvec = new GVector();

        public GVector Calibration
        {
            get { return calibration; }
            set { calibration = value; }
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it if absent; the handle stays open for the
        /// object's lifetime and every load and save goes through it.
        /// </summary>
        RegistryKey mTB = Registry.CurrentUser.CreateSubKey(@"Software\exampledev\mToolbox");
        Timer tmrCalibration = new Timer();

        /// <summary>
        /// 91 rows by one column, so Length is 91 and AngleOffset fills rows 0 through 90, one per
        /// whole value of the clamped index in PointerPosition.
        /// </summary>
        double[,] _d_offset = new double[91, 1];
        double[] _d_angleOffset = new double[2];

        public sensor()
        {
            GSensor_Load();
            AngleOffset();

            tmrCalibration.Enabled = false;
            tmrCalibration.Interval = 2000;
            tmrCalibration.Tick += new EventHandler(Sensor_Calibration);
        }

        public void Sensor_Dispose()
        {
            ((IDisposable)HTCSensor).Dispose();
            HTCSensor = null;
        }

        /// <summary>
        /// Only keys that already exist receive the current calibration; a missing key is written
        /// as 0. Because the constructor's GSensor_Load creates all three keys, later saves
        /// normally store the real X, Y and Z.
        /// </summary>
        public void GSensor_Save()
        {
            if (mTB.GetValue("CalibrateX") == null)
                mTB.SetValue("CalibrateX", 0);
            else
                mTB.SetValue("CalibrateX", this.calibration.X);

            if (mTB.GetValue("CalibrateY") == null)
                mTB.SetValue("CalibrateY", 0);
            else
                mTB.SetValue("CalibrateY", this.calibration.Y);

            if (mTB.GetValue("CalibrateZ") == null)
                mTB.SetValue("CalibrateZ", 0);
            else
                mTB.SetValue("CalibrateZ", this.calibration.Z);
        }

        public void GSensor_Load()
        {
            if (mTB.GetValue("CalibrateX") == null)
            {
                mTB.SetValue("CalibrateX", 0);
                this.calibration.X = 0;
            }
            else
                this.calibration.X = Convert.ToDouble(mTB.GetValue("CalibrateX"));
            
            if (mTB.GetValue("CalibrateY") == null)
            {
                mTB.SetValue("CalibrateY", 0);
                this.calibration.Y = 0;
            }
            else
                this.calibration.Y = Convert.ToDouble(mTB.GetValue("CalibrateY"));
            
            if (mTB.GetValue("CalibrateZ") == null)
            {
                mTB.SetValue("CalibrateZ", 0);
                this.calibration.Z = 0;
            }
            else
                this.calibration.Z = Convert.ToDouble(mTB.GetValue("CalibrateZ"));
        }

        public void GSensor_Calibration()
        {
            // Button2 makes Cancel the default; the timer starts only on OK, so the sample is
            // taken two seconds after the dialog closes.
            if (DialogResult.OK == MessageBox.Show(
                        BASE_FORM.GetValueFromIni("mtb_calibration_manual"),
                        BASE_FORM.GetValueFromIni("mtb_calibration"),
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button2))
            {
                tmrCalibration.Enabled = true;
            }
        }

        void Sensor_Calibration(object sender, EventArgs e)
        {
            // Disabling first makes the timer fire once per calibration request.
            tmrCalibration.Enabled = false;
            this.gvec = HTCSensor.GetGVector();
            this.calibration = this.gvec;

            this.GSensor_Save();
            MessageBox.Show(
                BASE_FORM.GetValueFromIni("mtb_calibration_done"),
                BASE_FORM.GetValueFromIni("mtb_calibration"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Each row follows a piecewise line: row i below 50 is 0.04356 × i (row 49 gives 2.13444),
        /// row 50 is 2.18, and above 50 it falls by 0.0545 per row, reaching 2.18 − 0.0545 × 40 = 0
        /// at row 90. Returns the same array it fills.
        /// </summary>
        public double[,] AngleOffset()
        {
            for (int i = 0; i < _d_offset.Length; i++)
            {
                if (i < 50)
                    this._d_offset[i, 0] = _CONST_OFFSET_0_49 * i;
                if (i == 50)
                    this._d_offset[i, 0] = _CONST_OFFSET_50;
                if (i > 50)
                    this._d_offset[i, 0] = _CONST_OFFSET_50 - _CONST_OFFSET_51_90 * (i - 50);
            }
            return this._d_offset;
        }

        public double[] PointerPosition()
        {
            // Scales each axis to a whole value and negates X; with 9.8 as full scale, X = −4.9
            // gives −(−50) × 0.9 = 45.
            int pointerX = (int)(-(this.gvec.X * 100 / 9.8) * 0.9);
            int pointerY = (int)(this.gvec.Y * 100 / 9.8 * 0.9);

            // Clamping keeps the index, or its negation below, inside the table's rows 0 to 90.
            if (pointerX > 90) pointerX = 90;
            if (pointerX < -90) pointerX = -90;
            if (pointerY > 90) pointerY = 90;
            if (pointerY < -90) pointerY = -90;

            double intx_offset, inty_offset;

            // The sign test picks how to index: for negative X, pointerX is zero or positive and
            // indexes directly; otherwise it is zero or negative and is negated. Tracing X = −4.9:
            // row 45 holds 1.9602, so (−4.9 + 1.9602) / 0.10889 ≈ −27.0. Y is not negated when
            // scaled, so below the negation moves to its negative branch.
            if (this.gvec.X < 0)
               intx_offset = (this.gvec.X + this._d_offset[pointerX, 0]) / _CONST_ANGLE_UNIT;
            else
                intx_offset = (this.gvec.X - this._d_offset[-pointerX, 0]) / _CONST_ANGLE_UNIT;

            if (this.gvec.Y < 0)
                inty_offset = (this.gvec.Y + this._d_offset[-pointerY, 0]) / _CONST_ANGLE_UNIT;
            else
                inty_offset = (this.gvec.Y - this._d_offset[pointerY, 0]) / _CONST_ANGLE_UNIT;

            // Both results go into one array that is returned on every call, so a caller holding
            // an earlier result sees it change.
            this._d_angleOffset[0] = intx_offset;
            this._d_angleOffset[1] = inty_offset;
            return this._d_angleOffset;
        }
    }
}
