/*
 * Shows a borderless, maximized form over a frozen snapshot of the screen, lets the user drag out,
 * resize or move a rectangle on it, then crops that rectangle out of the snapshot. The constructor
 * takes the snapshot and sets a darkened copy as the background, and OnPaint redraws only the
 * selected rectangle from the undarkened snapshot, with grips and a size label. The mouse handlers
 * move _status through Ready, Selecting, Selected and Adjusting, and TestLocation decides which
 * corner, edge or interior a press grabs. UpdateToolbar shows the toolbar only in Selected, and
 * ExecuteCommand ends the session from the toolbar, Escape or a double-click, by cropping and
 * raising Captured or by cancelling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScreenShot
{
    /// <summary>
    /// Full-screen selection overlay whose behaviour depends on _status. Every mouse event reads
    /// and writes _status, _capturedArea and _mouseLocation, so each handler assumes the state left
    /// by the one before it.
    /// </summary>
    public class CaptureForm : System.Windows.Forms.Form
    {
        #region 定数(Const) ############################################################

        // 長さ
        private const int LENGTH_GRIP = 3;
        // マージン
        private const int SPAN_AREATOOLBAR = 5;

        #endregion ##########################################################################

        #region 静的フィールド(Static fields) ###################################################

        // 元画像に描画する色
        private static readonly Color COLOR_MASK = Color.FromArgb(100, 0, 0, 0);
        // 色選択領域枠に描画する色
        private static readonly Color COLOR_CAPTURE = Color.FromArgb(255, 0, 174, 255);
        // 色選択領域枠に描画するペン
        private static readonly Pen PEN_CAPTUREBOUNDS = new Pen(COLOR_CAPTURE, 1.0f);
        // 色選択領域つまみに描画するブラシ
        private static readonly Brush BRUSH_CAPTUREPOINT = new SolidBrush(COLOR_CAPTURE);
        // ツールチップ文字色
        private static readonly Color COLOR_TOOLTIP_FORE = Color.White;
        // ツールチップ背景色
        private static readonly Color COLOR_TOOLTIP_BACK = Color.FromArgb(20, 20, 20);
        // ツールチップ文字色ブラシ
        private static readonly Brush BRUSH_TOOLTIP_FORE = new SolidBrush(COLOR_TOOLTIP_FORE);
        // ツールチップ背景色ブラシ
        private static readonly Brush BRUSH_TOOLTIP_BACK = new SolidBrush(COLOR_TOOLTIP_BACK);
        // ツールチップのフォント
        private static readonly Font FONT_TOOLTIP = new Font("Arial", 9);
        #endregion ##########################################################################

        #region 列挙型(Enum) #######################################################################

        /// <summary>
        /// 画面ステータス
        /// </summary>
        public enum CaptureStatus
        {
            /// <summary>
            /// 準備中
            /// </summary>
            Ready = 0,
            /// <summary>
            /// 領域選択中
            /// </summary>
            Selecting = 1,
            /// <summary>
            /// 領域選択完了
            /// </summary>
            Selected = 2,
            /// <summary>
            /// 領域調整中
            /// </summary>
            Adjusting = 3,
            /// <summary>
            /// 領域編集
            /// </summary>
            Editing = 4,
            /// <summary>
            /// 取得完了
            /// </summary>
            Captured = 5,
            /// <summary>
            /// 取得中止
            /// </summary>
            Cancelled = 6,
        }

        /// <summary>
        /// マウスの場所
        /// </summary>
        public enum MouseLocation
        {
            /// <summary>
            /// None is the default value of _mouseLocation before any hit test runs. UpdateCursor
            /// gives it the default cursor, and the Adjusting move handler leaves the area
            /// unchanged for it.
            /// </summary>
            None = 0,
            /// <summary>
            /// The eight corner and side values come from TestLocation's band of LENGTH_GRIP pixels
            /// on each side of the border. Inside is the area strictly inside that band, and
            /// Outside is beyond it.
            /// </summary>
            LeftUpPoint = 1,
            LeftDownPoint = 2,
            RightUpPoint = 3,
            RightDownPoint = 4,
            LeftSide = 5,
            RightSide = 6,
            UpSide = 7,
            DownSide = 8,
            Inside = 9,
            Outside = 10,
        }

        #endregion ##########################################################################

        #region プロパティ(Property) ###################################################

        /// <summary>
        /// 切り取ったビットマップをクリップボードにコピーするかどうか
        /// </summary>
        public bool CopyToClipboard { get; set; }

        #endregion ##########################################################################

        #region イベント通知(Event) ########################################################

        /// <summary>
        /// Occurs when capture is complete
        /// キャプチャ完了時に発生します
        /// </summary>
        public event EventHandler<CapturedEventArgs> Captured;

        /// <summary>
        /// The null-conditional call lets a capture finish with no subscribers. Subscribers run
        /// synchronously, before ExecuteCommand sets DialogResult and closes the form.
        /// </summary>
        protected virtual void OnCaptured(CapturedEventArgs args)
        {
            Captured?.Invoke(this, args);
        }

        #endregion ##########################################################################

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CaptureForm()
        {
            // InitializeComponent must run first, because it makes the form maximized, borderless
            // and double-buffered before CustomComponent reads Handle and sizes the snapshot.
            InitializeComponent();

            // Component custom component
            // コンポーネントのカスタムコンポーネント
            CustomComponent();
        }

        #region フィールド(Field) ######################################################

        /// <summary>
        /// Designer container, which Dispose releases only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// _originBitmap is the unmasked screen snapshot. It is the pixel source for both the
        /// highlighted area in OnPaint and the crop in ExecuteCommand. _capturedBitmap stays null
        /// until an Ok command with a non-empty area creates it.
        /// </summary>
        private Bitmap _originBitmap;
        private Bitmap _capturedBitmap;

        /// <summary>
        /// マウスダウン座標
        /// </summary>
        private Point _mouseDownPoint;
        /// <summary>
        /// 画面ステータス
        /// </summary>
        private CaptureStatus _status;

        /// <summary>
        /// キャプチャー領域
        /// </summary>
        private Rectangle _capturedArea;

        /// <summary>
        /// キャプチャー領域調整前
        /// </summary>
        private Rectangle _capturedAreaBeforeAdjust;

        /// <summary>
        /// 調整中のサイズ変更スタイルを決定するためのマウスの位置
        /// </summary>
        private MouseLocation _mouseLocation;

        /// <summary>
        /// Hidden toolbar child control. UpdateToolbar moves it under the area and shows it in
        /// Selected. Its CaptureCommand event feeds ExecuteCommand.
        /// </summary>
        private CaptureToolbar _toolbar;

        #endregion ##########################################################################

        #region イベント処理(Event Process) ##################################################

        /// <summary>
        /// Runs inside the constructor, before the form is shown. The snapshot therefore holds the
        /// screen as it was before the overlay appeared, and the selection draws over this still
        /// image rather than the live screen.
        /// </summary>
        private void CustomComponent()
        {
            // ツールバー
            _toolbar = new CaptureToolbar();
            // The toolbar starts hidden and appears only after the first selection completes.
            _toolbar.Visible = false;
            _toolbar.CaptureCommand += Toolbar_CaptureCommand;
            // The toolbar is added as a child so that it floats over the painted overlay.
            Controls.Add(_toolbar);

            // スクリーン取得
            var screen = Screen.FromHandle(Handle);
            // キャプチャ用にスクリーンサイズ分のビットマップを用意
            _originBitmap = new Bitmap(screen.Bounds.Width, screen.Bounds.Height);
            // Reading Handle on the line above creates the window handle so Screen.FromHandle can
            // find the screen. The copy starts at screen coordinate (0,0) and spans the bitmap's
            // size.
            using (Graphics g = Graphics.FromImage(_originBitmap))
            {
                // スクリーン全体をキャプチャ
                g.CopyFromScreen(0, 0, 0, 0, _originBitmap.Size);
            }

            // マスク背景画像作成
            BackgroundImage = (Bitmap)_originBitmap.Clone();
            // The background is a separate clone, so darkening it leaves _originBitmap untouched
            // for painting and cropping.
            using (Graphics g = Graphics.FromImage(BackgroundImage))
            using (SolidBrush brush = new SolidBrush(COLOR_MASK))
            {
                // COLOR_MASK is black with alpha 100, so the whole background is dimmed. OnPaint
                // then shows the undimmed pixels only inside _capturedArea.
                g.FillRectangle(brush, 0, 0, _originBitmap.Width, _originBitmap.Height);
            }
        }

        /// <summary>
        /// ツールバーコマンド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Toolbar_CaptureCommand(object sender, CaptureCommandEventArgs e)
        {
            // Toolbar buttons go through the same dispatcher as Escape and double-click, so every
            // way of ending the session shares one path.
            ExecuteCommand(e.CommandId, e.Parameters);
        }

        /// <summary>
        /// リセット
        /// </summary>
        private void Reset()
        {
            // Going back to Ready makes OnPaint skip the overlay, which leaves only the dimmed
            // background. The next left press then starts a new selection.
            _status = CaptureStatus.Ready;
            Refresh();
        }

        /// <summary>
        /// Activating on load brings the borderless form to the foreground, so key presses such as
        /// Escape reach OnKeyDown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // ロード時にアクティブに
            Activate();
            base.OnLoad(e);
        }

        #endregion ##########################################################################

        #region オーバーライド(Override) #################################################

        /// <summary>
        /// Escape cancels in any state, including mid-drag, and closes the form with
        /// DialogResult.Cancel.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    ExecuteCommand(CaptureCommandId.Cancel);
                    break;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Ready, Captured and Cancelled draw nothing extra, so only the dimmed background shows.
        /// The listed states all draw the highlight, border, grips and label.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            switch (_status)
            {
                case CaptureStatus.Selecting:
                case CaptureStatus.Selected:
                case CaptureStatus.Adjusting:
                case CaptureStatus.Editing:
                    // Drawing the same rectangle as both source and destination copies the
                    // snapshot pixels back to their own position. This makes the selection look
                    // undimmed against the masked background.
                    var g = e.Graphics;
                    // オリジナルイメージの対象領域をそのまま表示する
                    g.DrawImage(_originBitmap, _capturedArea, _capturedArea, GraphicsUnit.Pixel);
                    // 枠線表示
                    g.DrawRectangle(PEN_CAPTUREBOUNDS, _capturedArea);
                    // 掴み点表示
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.X - LENGTH_GRIP, _capturedArea.Y - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    // Each grip is a 2*LENGTH_GRIP square centred on a corner or an edge midpoint.
                    // For example, an area of (100,50,200,80) puts the top-left grip at
                    // (97,47,6,6) and the right-middle grip at (297,87,6,6).
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.Right - LENGTH_GRIP, _capturedArea.Y - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.X - LENGTH_GRIP, _capturedArea.Bottom - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.Right - LENGTH_GRIP, _capturedArea.Bottom - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.X - LENGTH_GRIP, _capturedArea.Y + _capturedArea.Height / 2 - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.X + _capturedArea.Width / 2 - LENGTH_GRIP, _capturedArea.Y - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.X + _capturedArea.Width / 2 - LENGTH_GRIP, _capturedArea.Bottom - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    g.FillRectangle(BRUSH_CAPTUREPOINT, _capturedArea.Right - LENGTH_GRIP, _capturedArea.Y + _capturedArea.Height / 2 - LENGTH_GRIP, LENGTH_GRIP * 2, LENGTH_GRIP * 2);
                    // ツールチップ文字列
                    var tipText = $"{_capturedArea.Width} X {_capturedArea.Height}";
                    // ツールチップサイズ取得
                    var tipSize = TextRenderer.MeasureText(tipText, FONT_TOOLTIP);
                    // ツールチップ表示
                    if (_capturedArea.Y < tipSize.Height)
                    {
                        // The label normally sits above the area's top-left corner. If the area's
                        // top is closer to the top of the form than the label's height, the label
                        // moves down to start at the area's top. If the area's X lies within one
                        // label width of the form's right edge, the label is shifted left to end
                        // at X instead. For example, with a width of 1920 and a label 60 wide,
                        // X=1900 puts the label at 1840 to 1900.
                        if (_capturedArea.X > this.Width - tipSize.Width)
                        {
                            TextRenderer.DrawText(g, tipText, FONT_TOOLTIP, new Rectangle(
                                _capturedArea.X - tipSize.Width,
                                _capturedArea.Y,
                                tipSize.Width, tipSize.Height), COLOR_TOOLTIP_FORE, COLOR_TOOLTIP_BACK, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }
                        else
                        {
                            TextRenderer.DrawText(g, tipText, FONT_TOOLTIP, new Rectangle(
                                _capturedArea.X,
                                _capturedArea.Y,
                                tipSize.Width, tipSize.Height), COLOR_TOOLTIP_FORE, COLOR_TOOLTIP_BACK, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }
                    }
                    else
                    {
                        // This is the same horizontal rule as above, with the label lifted one
                        // label height above the area's top.
                        if (_capturedArea.X > this.Width - tipSize.Width)
                        {
                            TextRenderer.DrawText(g, tipText, FONT_TOOLTIP, new Rectangle(
                                _capturedArea.X - tipSize.Width,
                                _capturedArea.Y - tipSize.Height,
                                tipSize.Width, tipSize.Height), COLOR_TOOLTIP_FORE, COLOR_TOOLTIP_BACK, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }
                        else
                        {
                            TextRenderer.DrawText(g, tipText, FONT_TOOLTIP, new Rectangle(
                                _capturedArea.X,
                                _capturedArea.Y - tipSize.Height,
                                tipSize.Width, tipSize.Height), COLOR_TOOLTIP_FORE, COLOR_TOOLTIP_BACK, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }
                    }
                    break;
            }
            // The base call comes after the custom drawing, so attached Paint handlers draw on top
            // of the overlay.
            base.OnPaint(e);
        }

        /// <summary>
        /// The press point is stored for every left press. The Selecting move handler uses it as
        /// the fixed corner, and the Inside move handler uses it as the drag origin.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // 左クリック
            if (e.Button == MouseButtons.Left)
            {
                // マウス座標保持
                _mouseDownPoint = new Point(e.X, e.Y);

                // Presses in Selecting, Adjusting or the terminal states change no state.
                switch (_status)
                {
                    case CaptureStatus.Ready:
                        // 準備中→領域選択中
                        _status = CaptureStatus.Selecting;
                        break;
                    // The press is hit-tested against the current area. The rectangle is saved as
                    // _capturedAreaBeforeAdjust, so every Adjusting move recomputes from this
                    // snapshot rather than from the last move, and errors don't build up.
                    case CaptureStatus.Selected:
                        // マウスの位置判定
                        _mouseLocation = TestLocation(e.X, e.Y);

                        // カーソルを更新
                        UpdateCursor();

                        // クリックした場所が領域外では調整できない
                        if (_mouseLocation != MouseLocation.Outside)
                        {
                            // 領域選択完了中→領域調整中
                            // キャプチャ領域保持
                            _capturedAreaBeforeAdjust = _capturedArea;
                            _status = CaptureStatus.Adjusting;
                        }

                        // A press outside the area in Selected does nothing. A right click resets
                        // instead.
                        break;
                }
            }
            // 右クリック
            else if (e.Button == MouseButtons.Right)
            {
                // リセット
                Reset();
            }

            // ツールバーを更新
            UpdateToolbar();

            // UpdateToolbar runs after the state change, so entering Adjusting or Selecting hides
            // the toolbar during the drag.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Moves recompute _capturedArea from the stored press point or the saved rectangle and
        /// repaint. In Selected they only refresh the hover cursor.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            switch (_status)
            {
                // Normalises the drag so that either direction gives a positive size, with each
                // side at least 1. For example, a press at (300,200) moved to (250,260) gives
                // (250,200,50,60).
                case CaptureStatus.Selecting:
                    // 選択中はドラッグした距離で概算を計算してキャプチャ領域決定
                    _capturedArea = new Rectangle(Math.Min(_mouseDownPoint.X, e.X), Math.Min(_mouseDownPoint.Y, e.Y), Math.Max(Math.Abs(_mouseDownPoint.X - e.X), 1), Math.Max(Math.Abs(_mouseDownPoint.Y - e.Y), 1));
                    // 再描画
                    Refresh();
                    break;
                // In Selected the hover location is tracked, so the cursor already shows what a
                // press would grab.
                case CaptureStatus.Selected:
                    // マウスの位置判定
                    _mouseLocation = TestLocation(e.X, e.Y);
                    // カーソルを更新
                    UpdateCursor();
                    break;
                // Each case keeps the edge or corner opposite the grabbed one fixed, taken from
                // the saved rectangle, and follows the mouse with the other. Crossing the fixed
                // edge flips the rectangle instead of making it negative. For LeftUpPoint with
                // (100,100,200,100) saved and the mouse at (350,150), the result is
                // (300,150,50,50).
                case CaptureStatus.Adjusting:
                    // 調整中はマウスの位置によってサイズ変更スタイルを変える
                    switch (_mouseLocation)
                    {
                        // 左上角
                        case MouseLocation.LeftUpPoint:
                            _capturedArea = new Rectangle(
                                Math.Min(e.X, _capturedAreaBeforeAdjust.Right),
                                Math.Min(e.Y, _capturedAreaBeforeAdjust.Bottom),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Right - e.X), 1),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Bottom - e.Y), 1));
                            break;
                        // 左下角
                        case MouseLocation.LeftDownPoint:
                            _capturedArea = new Rectangle(
                                Math.Min(e.X, _capturedAreaBeforeAdjust.Right),
                                Math.Min(e.Y, _capturedAreaBeforeAdjust.Top),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Right - e.X), 1),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Top - e.Y), 1));
                            break;
                        // 右上角
                        case MouseLocation.RightUpPoint:
                            _capturedArea = new Rectangle(
                                Math.Min(e.X, _capturedAreaBeforeAdjust.Left),
                                Math.Min(e.Y, _capturedAreaBeforeAdjust.Bottom),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Left - e.X), 1),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Bottom - e.Y), 1));
                            break;
                        // 右下角
                        case MouseLocation.RightDownPoint:
                            _capturedArea = new Rectangle(
                                Math.Min(e.X, _capturedAreaBeforeAdjust.Left),
                                Math.Min(e.Y, _capturedAreaBeforeAdjust.Top),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Left - e.X), 1),
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Top - e.Y), 1));
                            break;
                        // 左辺
                        case MouseLocation.LeftSide:
                            // Side drags change only one axis and copy the other position and size
                            // from the saved rectangle.
                            _capturedArea = new Rectangle(
                                Math.Min(e.X, _capturedAreaBeforeAdjust.Right),
                                _capturedAreaBeforeAdjust.Y,
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Right - e.X), 1),
                                _capturedAreaBeforeAdjust.Height);
                            break;
                        // 右辺
                        case MouseLocation.RightSide:
                            _capturedArea = new Rectangle(
                                Math.Min(e.X, _capturedAreaBeforeAdjust.Left),
                                _capturedAreaBeforeAdjust.Y,
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Left - e.X), 1),
                                _capturedAreaBeforeAdjust.Height);
                            break;
                        // 上辺
                        case MouseLocation.UpSide:
                            _capturedArea = new Rectangle(
                                _capturedAreaBeforeAdjust.X,
                                Math.Min(e.Y, _capturedAreaBeforeAdjust.Bottom),
                                _capturedAreaBeforeAdjust.Width,
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Bottom - e.Y), 1));
                            break;
                        // 下辺
                        case MouseLocation.DownSide:
                            _capturedArea = new Rectangle(
                                _capturedAreaBeforeAdjust.X,
                                Math.Min(e.Y, _capturedAreaBeforeAdjust.Top),
                                _capturedAreaBeforeAdjust.Width,
                                Math.Max(Math.Abs(_capturedAreaBeforeAdjust.Top - e.Y), 1));
                            break;
                        // 対象内
                        case MouseLocation.Inside:
                            // A move applies the total offset since the press to the saved
                            // rectangle. For example, a press at (150,120) and the mouse at
                            // (170,100) shift it by (+20,-20).
                            _capturedArea = _capturedAreaBeforeAdjust;
                            _capturedArea.Offset(e.X - _mouseDownPoint.X, e.Y - _mouseDownPoint.Y);
                            break;
                    }
                    // 再描画
                    Refresh();
                    break;
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Only left releases change state, and both paths land in Selected. UpdateToolbar then
        /// shows the toolbar in its new position.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    switch (_status)
                    {
                        case CaptureStatus.Selecting:
                            // 領域選択中→領域選択完了
                            _status = CaptureStatus.Selected;
                            // 最小サイズ確保
                            if (_capturedArea.Width == 0 || _capturedArea.Height == 0)
                            {
                                // The move handler already keeps both sides at least 1, so this
                                // fallback matters when no move has set the area. One case is a
                                // click without dragging on a new form, where _capturedArea is
                                // still empty. That click becomes a 1x1 area at the click point.
                                _capturedArea = new Rectangle(_mouseDownPoint.X, _mouseDownPoint.Y, 1, 1);
                            }
                            // 再描画
                            Refresh();
                            break;
                        // The location is re-tested at the release point, so the cursor matches
                        // the adjusted rectangle straight away.
                        case CaptureStatus.Adjusting:
                            // 領域調整中→領域選択完了
                            _status = CaptureStatus.Selected;

                            // マウスの位置判定
                            _mouseLocation = TestLocation(e.X, e.Y);

                            // カーソルを更新
                            UpdateCursor();

                            // 再描画
                            Refresh();
                            break;
                    }
                    break;
            }

            // ツールバーを更新
            UpdateToolbar();

            base.OnMouseUp(e);
        }

        /// <summary>
        /// A double-click in Selected or Adjusting confirms. Its first press can already have
        /// switched Selected to Adjusting, which is why Adjusting is accepted too.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (_status == CaptureStatus.Selected || _status == CaptureStatus.Adjusting)
            {
                // OKコマンド
                ExecuteCommand(CaptureCommandId.Ok);
            }
            base.OnMouseDoubleClick(e);
        }

        #endregion ##########################################################################

        #region メソッド(Method) #######################################################

        /// <summary>
        /// マウスの位置を判定します。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private MouseLocation TestLocation(int x, int y)
        {
            // The tests run in a fixed order: strictly inside the inner band is Inside, beyond the
            // outer band is Outside, and anything left lies within LENGTH_GRIP of the border. A
            // rectangle 6 pixels or less across has no Inside, so a press there grabs an edge or a
            // corner instead.
            if (x > _capturedArea.Left + LENGTH_GRIP && x < _capturedArea.Right - LENGTH_GRIP && y > _capturedArea.Top + LENGTH_GRIP && y < _capturedArea.Bottom - LENGTH_GRIP)
            {
                return MouseLocation.Inside;
            }

            if (x < _capturedArea.Left - LENGTH_GRIP || x > _capturedArea.Right + LENGTH_GRIP || y < _capturedArea.Top - LENGTH_GRIP || y > _capturedArea.Bottom + LENGTH_GRIP)
            {
                return MouseLocation.Outside;
            }

            // For an area of (100,100,200,100), the point (101,150) is not Inside because 101 <
            // 103. It is not Outside either, and x <= 103 with y between 103 and 197 makes it
            // LeftSide.
            if (x <= _capturedArea.Left + LENGTH_GRIP)
            {
                if (y <= _capturedArea.Top + LENGTH_GRIP)
                {
                    // 左上角
                    return MouseLocation.LeftUpPoint;
                }
                else if (y >= _capturedArea.Bottom - LENGTH_GRIP)
                {
                    // 左下角
                    return MouseLocation.LeftDownPoint;
                }
                else
                {
                    // 左辺
                    return MouseLocation.LeftSide;
                }
            }
            else if (x >= _capturedArea.Right - LENGTH_GRIP)
            {
                if (y <= _capturedArea.Top + LENGTH_GRIP)
                {
                    // 右上角
                    return MouseLocation.RightUpPoint;
                }
                else if (y >= _capturedArea.Bottom - LENGTH_GRIP)
                {
                    // 右下角
                    return MouseLocation.RightDownPoint;
                }
                else
                {
                    // 右辺
                    return MouseLocation.RightSide;
                }
            }
            else
            {
                // This branch is reached only with x strictly between the left and right bands and
                // outside the inner area, so y must sit in the top or the bottom band.
                if (y <= _capturedArea.Top + LENGTH_GRIP)
                {
                    // 上辺
                    return MouseLocation.UpSide;
                }
                else
                {
                    // 下辺
                    return MouseLocation.DownSide;
                }
            }
        }

        /// <summary>
        /// カーソルを更新
        /// </summary>
        private void UpdateCursor()
        {
            // Maps each location to a resize cursor along the axis it changes. Diagonal corners
            // share NWSE or NESW, and Outside and None get the default.
            switch (_mouseLocation)
            {
                case MouseLocation.LeftUpPoint:
                    // 北西/南東へサイズ
                    Cursor.Current = Cursors.SizeNWSE;
                    break;
                case MouseLocation.LeftDownPoint:
                    // 北東/南西へサイズ
                    Cursor.Current = Cursors.SizeNESW;
                    break;
                case MouseLocation.RightUpPoint:
                    // 北東/南西へサイズ
                    Cursor.Current = Cursors.SizeNESW;
                    break;
                case MouseLocation.RightDownPoint:
                    // 北西/南東へサイズ
                    Cursor.Current = Cursors.SizeNWSE;
                    break;
                case MouseLocation.LeftSide:
                    // 東/西へサイズ
                    Cursor.Current = Cursors.SizeWE;
                    break;
                case MouseLocation.RightSide:
                    // 東/西へサイズ
                    Cursor.Current = Cursors.SizeWE;
                    break;
                case MouseLocation.UpSide:
                    // 北/南へサイズ
                    Cursor.Current = Cursors.SizeNS;
                    break;
                case MouseLocation.DownSide:
                    // 北/南へサイズ
                    Cursor.Current = Cursors.SizeNS;
                    break;
                case MouseLocation.Inside:
                    // X、Y軸のすべての方向へサイズ
                    Cursor.Current = Cursors.SizeAll;
                    break;
                case MouseLocation.Outside:
                default:
                    // 通常
                    Cursor.Current = Cursors.Default;
                    break;
            }
        }
        #endregion ##########################################################################

        #region パブリック・メソッド（Public Method）#################################################

        /// <summary>
        /// 元画像を取得します。
        /// </summary>
        /// <returns>元画像</returns>
        public Bitmap GetOriginBitmap()
        {
            // Returns the live snapshot instance, so the caller shares the bitmap that this form
            // paints from.
            return _originBitmap;
        }

        /// <summary>
        /// キャプチャしたビットマップを取得します。
        /// </summary>
        /// <returns>キャプチャしたビットマップ</returns>
        public Bitmap GetCapturedBitmap()
        {
            // This is null until an Ok command with a non-empty area has run.
            return _capturedBitmap;
        }

        /// <summary>
        /// ツールバーを更新
        /// </summary>
        public void UpdateToolbar()
        {
            // The toolbar is placed 5 pixels below the area with its right edge 5 pixels inside
            // the area's right edge, and its left is clamped at 0. If that would pass the form's
            // Bottom, it moves inside the area above its bottom edge. For example, with Bottom
            // 1080, an area bottom of 1050 and a toolbar 30 high, y goes from 1055 to 1015.
            if (_status == CaptureStatus.Selected)
            {
                // ツールバーの左位置
                var x = _capturedArea.Right - _toolbar.Width - SPAN_AREATOOLBAR;
                // 画面外にならないように位置補正
                if (x < 0) { x = 0; }
                // ツールバーの上位置
                var y = _capturedArea.Bottom + SPAN_AREATOOLBAR;
                // 画面外にならないように位置補正
                if (y + _toolbar.Height > this.Bottom) { y = _capturedArea.Bottom - SPAN_AREATOOLBAR - _toolbar.Height; }
                // ツールバーの位置を下の右へ
                _toolbar.Location = new Point(x, y);
                // ツールバー表示
                _toolbar.Visible = true;
            }
            else
            {
                // ツールバー非表示
                _toolbar.Visible = false;
            }
        }

        /// <summary>
        /// キャプチャーコマンドの実行
        /// </summary>
        /// <param name="commandId"></param>
        /// <param name="parameter"></param>
        private void ExecuteCommand(CaptureCommandId commandId, object parameter = null)
        {
            // Ok and Cancel both end with Close. Cancelled is assigned before closing, and
            // Captured is too unless the empty-area check turns Ok into a cancel.
            switch (commandId)
            {
                case CaptureCommandId.Ok:
                    _status = CaptureStatus.Captured;
                    // A zero-width or zero-height area can't make a bitmap, so Ok falls through to
                    // the same result as Cancel.
                    if (_capturedArea.Width == 0 || _capturedArea.Height == 0)
                    {
                        _status = CaptureStatus.Cancelled;
                        DialogResult = DialogResult.Cancel;
                        this.Close();
                        break;
                    }
                    // キャプチャビットマップ作成
                    _capturedBitmap = new Bitmap(_capturedArea.Width, _capturedArea.Height);
                    using (var g = Graphics.FromImage(_capturedBitmap))
                    {
                        // Copies the selected region of the unmasked snapshot to the origin of a
                        // bitmap of the same size, at a 1:1 pixel scale.
                        g.DrawImage(_originBitmap, new Rectangle(0, 0, _capturedArea.Width, _capturedArea.Height), _capturedArea, GraphicsUnit.Pixel);
                    }
                    // CopyToClipboadフラグの状態に合わせてクリップボードにコピーする処理
                    if (CopyToClipboard)
                    {
                        Clipboard.SetImage(_capturedBitmap);
                    }
                    // イベント発行
                    var args = new CapturedEventArgs(_originBitmap, _capturedArea, _capturedBitmap);
                    // The event receives the snapshot, the area and the crop before the form
                    // closes, so handlers can use them while the form still exists.
                    OnCaptured(args);
                    // フォームを閉じる
                    DialogResult = DialogResult.OK;
                    this.Close();
                    break;
                case CaptureCommandId.Cancel:
                    _status = CaptureStatus.Cancelled;
                    DialogResult = DialogResult.Cancel;
                    this.Close();
                    break;
            }
        }
        #endregion ##########################################################################

        #region implementation Disposable interface(Dispose) ############################
        /// <summary>
        /// Disposes the designer container and the masked background clone made in CustomComponent,
        /// then lets the base form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && BackgroundImage != null)
            {
                BackgroundImage.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion ##########################################################################

        #region Windows フォーム デザイナで生成されたコード #####################################
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CaptureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CaptureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "CaptureForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        #endregion ##########################################################################
    }
}
