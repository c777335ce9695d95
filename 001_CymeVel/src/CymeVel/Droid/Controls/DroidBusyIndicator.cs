/*
 * Draws a circular progress wheel made of a filled inner disc, a rim ring, an outer contour ring,
 * a bar arc on the rim and centred multi-line text. The constructor sets default colours and
 * widths, then ParseAttributes assigns them again from the ProgressWheel styled attributes. In
 * spinning mode each OnDraw advances _progress through ScheduleRedraw and posts the next delayed
 * redraw, so the wheel keeps animating until IsSpinning is cleared. Otherwise the bar sweeps
 * _progress degrees from the top. The ring rectangles are rebuilt only in OnSizeChanged, and no
 * property setter invalidates, so changes show on the next draw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Color = Android.Graphics.Color;
using ConfigChanges = Android.Content.PM.ConfigChanges;

namespace CymeVel.Droid.Controls
{
    public class DroidBusyIndicator: View
    {
        /// <summary>
        /// Last size passed to OnSizeChanged; SetupBounds uses it to find the shorter side.
        /// </summary>
        private int _layoutHeight;
        private int _layoutWidth;

        /// <summary>
        /// Angle in degrees. While spinning it is the start offset of a BarLength-long arc;
        /// otherwise it is the bar's sweep from the top.
        /// </summary>
        private float _progress;

        /// <summary>
        /// The properties below read and write these paints directly, so each paint is the only
        /// store for its colour, width or text size.
        /// </summary>
        private readonly Paint _barPaint = new Paint();
        private readonly Paint _circlePaint = new Paint();
        private readonly Paint _rimPaint = new Paint();
        private readonly Paint _textPaint = new Paint();
        private readonly Paint _contourPaint = new Paint();

        private RectF _innerCircleBounds = new RectF();
        private RectF _circleBounds = new RectF();
        private RectF _circleOuterContour = new RectF();

        private string _text = string.Empty;
        /// <summary>
        /// Text split on '\n'; OnDraw draws one entry per line.
        /// </summary>
        private string[] _splitText = new string[]{};

        /// <summary>
        /// Sweep in degrees of the spinning bar. With SpinSpeed 4 and DelayMillis 10, a full turn
        /// takes about 90 frames, so at least about 0.9 s.
        /// </summary>
        public int BarLength { get; set; } = 120;
        public float SpinSpeed { get; set; } = 4f;
        public int DelayMillis { get; set; } = 10;

        /// <summary>
        /// Inset in pixels around the wheel. OnMeasure truncates it to int, and SetupBounds adds
        /// half of the longer side's excess to it.
        /// </summary>
        public Xamarin.Forms.Thickness Padding { get; set; } = new Xamarin.Forms.Thickness(5, 5, 5, 5);

        public DroidBusyIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Defaults are set here first, and ParseAttributes then assigns each one again.
            // ContourSize is not set here, so without its attribute it keeps the paint's initial
            // stroke width.
            BarColor = GetColor(Resource.Color.blue_semi_transparent);

            BarWidth = 6f;

            ContourColor = GetColor(Resource.Color.black);
            CircleColor = GetColor(Resource.Color.white);

            RimColor = GetColor(Resource.Color.white_semi_transparent);
            RimWidth = 4f;
            TextColor = GetColor(Resource.Color.black);
            TextSize = 20f;

            var attributesArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.ProgressWheel);

            ParseAttributes(attributesArray);
        }

        public bool IsSpinning { get; set; }

        public Shader RimShader
        {
            get { return _rimPaint.Shader; }
            set { _rimPaint.SetShader(value); }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                // Split is called on the new value, so Text must not be set to null. An empty
                // string splits into one empty line.
                if (_text != value)
                {
                    _text = value;
                    _splitText = _text.Split(new[] { '\n' });
                }
            }
        }

        public float TextSize
        {
            get { return _textPaint.TextSize; }
            set
            {
                if (_textPaint.TextSize != value)
                {
                    _textPaint.TextSize = value;
                }
            }
        }

        public Color BarColor
        {
            get { return _barPaint.Color; }
            set
            {
                if (_barPaint.Color != value)
                {
                    _barPaint.Color = value;
                }
            }
        }

        public Color CircleColor
        {
            get { return _circlePaint.Color; }
            set
            {
                if (_circlePaint.Color != value)
                {
                    _circlePaint.Color = value;
                }
            }
        }

        public Color RimColor
        {
            get { return _rimPaint.Color; }
            set
            {
                if (_rimPaint.Color != value)
                {
                    _rimPaint.Color = value;
                }
            }
        }

        public Color TextColor
        {
            get { return _textPaint.Color; }
            set
            {
                if (_textPaint.Color != value)
                {
                    _textPaint.Color = value;
                }
            }
        }

        public Color ContourColor
        {
            get { return _contourPaint.Color; }
            set
            {
                if (_contourPaint.Color != value)
                {
                    _contourPaint.Color = value;
                }
            }
        }

        /// <summary>
        /// Also widens the contour rectangle in SetupBounds, but only at the next size change.
        /// </summary>
        public float RimWidth
        {
            get { return _rimPaint.StrokeWidth; }
            set
            {
                if (_rimPaint.StrokeWidth != value)
                {
                    _rimPaint.StrokeWidth = value;
                }
            }
        }

        /// <summary>
        /// Sets the bar stroke and, at the next size change, the inset of the circle and rim
        /// rectangles.
        /// </summary>
        public float BarWidth
        {
            get { return _barPaint.StrokeWidth; }
            set
            {
                if (_barPaint.StrokeWidth != value)
                {
                    _barPaint.StrokeWidth = value;
                }
            }
        }

        public float ContourSize
        {
            get { return _contourPaint.StrokeWidth; }
            set
            {
                if (_contourPaint.StrokeWidth != value)
                {
                    _contourPaint.StrokeWidth = value;
                }
            }
        }

        /// <summary>
        /// PostInvalidate may be called off the UI thread, and the OnDraw it triggers starts the
        /// self-rescheduling loop.
        /// </summary>
        public void StartSpinning()
        {
            IsSpinning = true;
            PostInvalidate();
        }

        /// <summary>
        /// Clearing _progress makes the next non-spinning draw show no bar. A redraw already posted
        /// by ScheduleRedraw still runs but does not post another.
        /// </summary>
        public void StopSpinning()
        {
            IsSpinning = false;
            _progress = 0;
            PostInvalidate();
        }

        /// <summary>
        /// Unlike the other calls, this uses Invalidate, which needs the UI thread.
        /// </summary>
        public void ResetCount()
        {
            _progress = 0;
            Text = "0%";
            Invalidate();
        }
        public void IncrementProgress()
        {
            IncrementProgress(1);
        }
        /// <summary>
        /// Leaves spinning mode. Values above 360 wrap, so 359 plus 5 gives 4, while exactly 360
        /// stays a full circle. Negative amounts are not wrapped.
        /// </summary>
        public void IncrementProgress(int amount)
        {
            IsSpinning = false;
            _progress += amount;
            if (_progress > 360)
            {
                _progress %= 360f;
            }
            PostInvalidate();
        }

        /// <summary>
        /// Sets the sweep in degrees with no range check; 180 draws half the ring clockwise from
        /// the top.
        /// </summary>
        public void SetProgress(int progressValue)
        {
            IsSpinning = false;
            _progress = progressValue;
            PostInvalidate();
        }

        /// <summary>
        /// Makes the view square. With both sides constrained the smaller content side wins; if
        /// either is Unspecified the larger one does. For 300×200 with Padding 5 and both Exactly,
        /// content is 290×190, final 190 and measured 200×200.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var viewWidth = MeasuredWidth;
            var viewHeight = MeasuredHeight;

            var desiredWidth = viewWidth - (int)Padding.Left - (int)Padding.Right;
            var desiredHeight = viewHeight - (int)Padding.Top - (int)Padding.Bottom;

            var heightMode = MeasureSpec.GetMode(heightMeasureSpec);
            var widthMode = MeasureSpec.GetMode(widthMeasureSpec);

            int finalVal;

            if (heightMode != MeasureSpecMode.Unspecified && widthMode != MeasureSpecMode.Unspecified)
            {
                finalVal = (desiredWidth > desiredHeight) ? desiredHeight : desiredWidth;
            }
            else
            {
                finalVal = Math.Max(desiredHeight, desiredWidth);
            }

            var width = finalVal + (int)Padding.Left + (int)Padding.Right;
            var height = finalVal + (int)Padding.Top + (int)Padding.Bottom;
            SetMeasuredDimension(width, height);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // A start of 360 with a sweep of 360 draws the whole oval. Draw order is disc, rim and
            // contour, then bar and text on top.
            canvas.DrawArc(
                _innerCircleBounds, 360, 360, false,
                _circlePaint);

            canvas.DrawArc(
                _circleBounds, 360, 360, false,
                _rimPaint);

            canvas.DrawArc(
                _circleOuterContour, 360, 360, false,
                _contourPaint);
            if (IsSpinning)
            {
                // Android arcs start at 3 o'clock and run clockwise, so -90 puts angle 0 at 12
                // o'clock, and the bar's start rotates with _progress.
                canvas.DrawArc(
                    _circleBounds, _progress - 90, BarLength, false,
                    _barPaint);
            }
            else
            {
                canvas.DrawArc(
                    _circleBounds, -90,
                    _progress, false, _barPaint);
            }
            // Ascent is negative, so this is the full line height. Adding verticalTextOffset to
            // the centre places the baseline so that the line's box is centred vertically.
            var textHeight = _textPaint.Descent() - _textPaint.Ascent();
            var verticalTextOffset = (textHeight / 2) - _textPaint.Descent();

            // Each line sits one text height below the one before, and the block is centred.
            var lineIndex = 0;
            foreach (var line in _splitText)
            {
                float horizontalTextOffset = _textPaint.MeasureText(line) / 2;
                // With two lines the factor is -0.5 and 0.5; with three it is -1, 0 and 1.
                canvas.DrawText(line,
                    Width / 2 - horizontalTextOffset,
                    Height / 2 + verticalTextOffset + (lineIndex++ - (_splitText.Length - 1) / 2f) * textHeight,
                    _textPaint);
            }

            // Only spinning schedules another frame, so progress mode draws once per change.
            if (IsSpinning)
            {
                ScheduleRedraw();
            }
        }

        /// <summary>
        /// Width and height are stored before SetupBounds reads them. Paints get their styles only
        /// here, so before the first size change they keep the default Fill style.
        /// </summary>
        protected override void OnSizeChanged(int newWidth, int newHeight, int oldWidth, int oldHeight)
        {
            base.OnSizeChanged(newWidth, newHeight, oldWidth, oldHeight);

            _layoutWidth = newWidth;
            _layoutHeight = newHeight;

            SetupBounds();
            SetupPaints();
            Invalidate();
        }

        /// <summary>
        /// The bounds take Padding plus half of the longer side's excess on each side; Padding
        /// itself is left as it is. The circle sits 1.5×BarWidth inside those edges and the rim
        /// BarWidth inside. The contour lies outside the rim by half of each stroke, so the strokes
        /// touch. For Padding 5, BarWidth 6 and width 100: circle 14–86, rim 11–89.
        /// </summary>
        private void SetupBounds()
        {
            // One of the two offsets is always zero. For 200×100 the min is 100, xOffset 100 and
            // yOffset 0, so left and right each gain 50.
            int minValue = Math.Min(_layoutWidth, _layoutHeight);
            int xOffset = _layoutWidth - minValue;
            int yOffset = _layoutHeight - minValue;

            var paddingTop = (Padding.Top + (yOffset / 2));
            var paddingBottom = (Padding.Bottom + (yOffset / 2));
            var paddingLeft = (Padding.Left + (xOffset / 2));
            var paddingRight = (Padding.Right + (xOffset / 2));

            var padding = new Xamarin.Forms.Thickness(paddingLeft, paddingTop, paddingRight, paddingBottom);

            var width = Width;
            var height = Height;

            _innerCircleBounds = new RectF((float)padding.Left + (1.5f * BarWidth),
                (float)padding.Top + (1.5f * BarWidth),
                width - (float)padding.Right - (1.5f * BarWidth),
                height - (float)padding.Bottom - (1.5f * BarWidth));

            _circleBounds = new RectF((float)padding.Left + BarWidth,
                (float)padding.Top + BarWidth,
                width - (float)padding.Right - BarWidth,
                height - (float)padding.Bottom - BarWidth);

            _circleOuterContour = new RectF(_circleBounds.Left - (RimWidth / 2.0f) - (ContourSize / 2.0f),
                _circleBounds.Top - (RimWidth / 2.0f) - (ContourSize / 2.0f),
                _circleBounds.Right + (RimWidth / 2.0f) + (ContourSize / 2.0f),
                _circleBounds.Bottom + (RimWidth / 2.0f) + (ContourSize / 2.0f));
        }

        /// <summary>
        /// Stroke paints draw rings whose thickness is their StrokeWidth, while the inner circle
        /// and the text use Fill.
        /// </summary>
        private void SetupPaints()
        {
            _barPaint.AntiAlias = true;
            _barPaint.SetStyle(Paint.Style.Stroke);

            _rimPaint.AntiAlias = true;
            _rimPaint.SetStyle(Paint.Style.Stroke);

            _circlePaint.AntiAlias = true;
            _circlePaint.SetStyle(Paint.Style.Fill);

            _textPaint.SetStyle(Paint.Style.Fill);
            _textPaint.AntiAlias = true;

            _contourPaint.AntiAlias = true;
            _contourPaint.SetStyle(Paint.Style.Stroke);
        }

        private void ParseAttributes(TypedArray attributesArray)
        {
            // GetDimension converts dimension values to pixels. Spin speed and bar length are read
            // as dimensions and truncated to whole numbers.
            BarWidth = attributesArray.GetDimension(Resource.Styleable.ProgressWheel_barWidth, 6);
            RimWidth = attributesArray.GetDimension(Resource.Styleable.ProgressWheel_rimWidth, 4);
            SpinSpeed = (int)attributesArray.GetDimension(Resource.Styleable.ProgressWheel_spinSpeed, SpinSpeed);
            BarLength = (int)attributesArray.GetDimension(Resource.Styleable.ProgressWheel_barLength, BarLength);
            DelayMillis = attributesArray.GetInteger(Resource.Styleable.ProgressWheel_delayMillis, DelayMillis);
            // A negative delay falls back to 10 ms; zero is kept.
            if (DelayMillis < 0)
            {
                DelayMillis = 10;
            }
            if (attributesArray.HasValue(Resource.Styleable.ProgressWheel_text))
            {
                Text = attributesArray.GetString(Resource.Styleable.ProgressWheel_text);
            }

            BarColor = attributesArray.GetColor(Resource.Styleable.ProgressWheel_barColor, GetColor(Resource.Color.blue_semi_transparent));
            TextColor = attributesArray.GetColor(Resource.Styleable.ProgressWheel_textColor, GetColor(Resource.Color.black));
            RimColor = attributesArray.GetColor(Resource.Styleable.ProgressWheel_rimColor, GetColor(Resource.Color.white_semi_transparent));
            CircleColor = attributesArray.GetColor(Resource.Styleable.ProgressWheel_circleColor, GetColor(Resource.Color.white));
            ContourColor = attributesArray.GetColor(Resource.Styleable.ProgressWheel_contourColor, GetColor(Resource.Color.black));
            TextSize = (int)attributesArray.GetDimension(Resource.Styleable.ProgressWheel_textSize, TextSize);
            ContourSize = attributesArray.GetDimension(Resource.Styleable.ProgressWheel_contourSize, ContourSize);

            // Recycling returns the array to the system, so it must be the last use of it.
            attributesArray.Recycle();
        }

        /// <summary>
        /// Advances the spin and posts the next OnDraw after DelayMillis. It resets to 0 only once
        /// past 360: with step 4, 356 goes to 360, then 364 becomes 0.
        /// </summary>
        private void ScheduleRedraw()
        {
            _progress += SpinSpeed;

            if (_progress > 360)
            {
                _progress = 0;
            }

            PostInvalidateDelayed(DelayMillis);
        }

        /// <summary>
        /// Reads the colour resource as a string and parses it with Color.ParseColor, which throws
        /// on text it does not recognise.
        /// </summary>
        private Color GetColor(int colorId)
        {
            return Color.ParseColor(Resources.GetString(colorId));
        }
    }
}
