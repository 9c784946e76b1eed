/*
 * Tracks which step in an ordered list of assistance steps is current, and rebuilds a WPF step
 * indicator whenever that changes. The constructor copies the given steps and builds the first
 * indicator for step 0. Next, Previous and MoveToStep all go through MoveToStep, which stores the
 * new index, calls CreateGrid and assigns the result to Representation. Representation is the only
 * property that raises PropertyChanged. CreateGrid lays the steps out as circles in alternating
 * grid columns joined by connector rectangles. It styles each circle by its position relative to
 * the current index and wires circles of earlier steps so that a click jumps back to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using SyvoVex.Views.Common;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextAlignment = System.Windows.TextAlignment;
using Thickness = System.Windows.Thickness;
using VerticalAlignment = System.Windows.VerticalAlignment;


namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    /// <summary>
    ///     Stepper control, returns next and previous
    /// </summary>
    public class AssistanceStepperModel : INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// Private backing list behind Steps. The constructor fills it once and no method here adds
        /// or removes steps, so its count fixes how many circles CreateGrid draws.
        /// </summary>
        private readonly ObservableCollection<StepModel> _steps;
        /// <summary>
        /// Zero-based index into _steps. Next, Previous and MoveToStep set it directly; the Can*
        /// properties and CreateGrid read it to pick each circle's style.
        /// </summary>
        private int _currentStepIndex;

        private UIElement _representation;

        #endregion

        #region constructors

        /// <summary>
        /// CreateGrid does not index _steps, so construction succeeds even with an empty list.
        /// CurrentStep, CurrentStepViewModel and CanNext do index it, so they need at least one
        /// step.
        /// </summary>
        public AssistanceStepperModel(IList<StepModel> stepModels)
        {
            // The incoming list is copied into a new collection, so later changes to the caller's
            // list are not seen here.
            _steps = new ObservableCollection<StepModel>(stepModels);
            // Steps exposes the same collection read-only, so views can bind to it without being
            // able to change it.
            Steps = new ReadOnlyObservableCollection<StepModel>(_steps);
            _currentStepIndex = 0;
            // Building the indicator here makes Representation ready for step 0 before any
            // navigation call.
            Representation = CreateGrid();
        }

        #endregion

        #region properties

        /// <summary>
        ///     Gets the CurrentStep
        /// </summary>
        public StepModel CurrentStep => _steps[_currentStepIndex];

        /// <summary>
        /// Shortcut to the current step's content view model. CanNext also checks this model's own
        /// CanNext, so a step can block forward navigation.
        /// </summary>
        public IStepViewModel CurrentStepViewModel => CurrentStep.Content;

        /// <summary>
        ///     Gets the Steps
        /// </summary>
        public ReadOnlyObservableCollection<StepModel> Steps { get; }

        /// <summary>
        ///     Gets a value indicating whether this instance can report.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is on the last step; otherwise, <c>false</c>.
        /// </value>
        public bool CanReport => _currentStepIndex == _steps.Count - 1;

        /// <summary>
        ///     Gets a value indicating whether this instance can go forward.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance can go forward; otherwise, <c>false</c>.
        /// </value>
        public bool CanNext => _currentStepIndex < _steps.Count - 1
                               && CurrentStepViewModel.CanNext;

        /// <summary>
        ///     Gets a value indicating whether this instance can go backward.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance can go backward; otherwise, <c>false</c>.
        /// </value>
        public bool CanPrevious => _currentStepIndex > 0;

        /// <summary>
        ///     Gets the Representation
        /// </summary>
        public UIElement Representation
        {
            get => _representation;
            set
            {
                _representation = value;
                // Only this property raises PropertyChanged. CurrentStep, CanNext, CanPrevious and
                // CanReport change with the index but send no notification from this class.
                OnPropertyChanged("Representation");
            }
        }

        #endregion

        #region private properties

        /// <summary>
        /// Each read returns a new Ellipse, because a WPF element can have only one parent and each
        /// grid column needs its own. NormalEllipse and CompleteEllipse follow the same pattern and
        /// differ only in stroke brush.
        /// </summary>
        private Ellipse ActiveEllipse
        {
            get
            {
                var item = new Ellipse
                {
                    Width = 12,
                    Height = 12,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 17, 0, 0)
                };

                item.Stroke = (Brush)new BrushConverter().ConvertFrom("#2680EB");
                item.StrokeThickness = 4;
                return item;
            }
        }

        private Ellipse NormalEllipse
        {
            get
            {
                var item = new Ellipse
                {
                    Width = 12,
                    Height = 12,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 17, 0, 0)
                };

                item.Stroke = (Brush)new BrushConverter().ConvertFrom("#D5D8DD");
                item.StrokeThickness = 4;
                return item;
            }
        }

        private Ellipse CompleteEllipse
        {
            get
            {
                var item = new Ellipse
                {
                    Width = 12,
                    Height = 12,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 17, 0, 0)
                };

                item.Stroke = (Brush)new BrushConverter().ConvertFrom("#2C2C2C");
                item.StrokeThickness = 4;
                return item;
            }
        }

        private Border CompleteBorder => new Border
        {
            Width = 12,
            Height = 12,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 17, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center
        };

        private Path CompletePath => new Path
        {
            Width = 7.1,
            Height = 6,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 20, 0, 0),
            Stretch = Stretch.Fill,
            StrokeThickness = 1.5,
            Data = Geometry.Parse("M1 3.38462L3.4 5.3L7 0.5"),
            Stroke = (Brush)new BrushConverter().ConvertFrom("#FFFFFFFF")
        };

        private Button CompleteButton => new Button
        {
            Width = 12,
            Height = 12,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 17, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// Connector drawn between two circles. A top margin of 22 with height 2 puts its centre at
        /// 23, the same height as the centre of a 12-high circle placed 17 from the top (17 + 6 =
        /// 23). Side margins drop from 20 to 4 once there are five or more steps, so the visible
        /// line stays longer in narrower columns.
        /// </summary>
        private Rectangle ConnectingRectangle
        {
            get
            {
                var item = new Rectangle
                {
                    RadiusX = 1,
                    RadiusY = 1,
                    Height = 2,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(_steps.Count < 5 ? 20 : 4, 22, _steps.Count < 5 ? 20 : 4, 0),
                    Fill = (Brush)new BrushConverter().ConvertFrom("#00FFFFFF")
                };
                return item;
            }
        }

        /// <summary>
        /// Circle columns size to their content, while RectangleColumnDefinition takes one star
        /// unit. All connector columns therefore split the remaining width equally.
        /// </summary>
        private ColumnDefinition EllipseColumnDefinition =>
            new ColumnDefinition
            {
                Width = GridLength.Auto
            };


        private ColumnDefinition RectangleColumnDefinition =>
            new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            };

        private ZenvatroLine TitleTextBlock => new ZenvatroLine()
        {
            FontWeight = FontWeights.Normal,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(-30, 40, -30, 0),
            FontSize = 10,
            LetterSpacing = 1.05,
            Foreground = (Brush)new BrushConverter().ConvertFrom("#2C2C2C")
        };

        #endregion

        #region public methods

        /// <summary>
        ///     Create the representation
        /// </summary>
        /// <returns>a wpf representation</returns>
        public Grid CreateGrid()
        {
            // Column 0 holds step 0. For every later step i, column 2i-1 holds the connector and
            // column 2i the circle. With 3 steps this gives five columns: circle, line, circle,
            // line, circle.
            var mainGrid = new Grid();
            // Step 0 is shown either as current or, once the index has moved past it, as
            // completed; it never gets the not-yet-reached style.
            var item = _currentStepIndex == 0 ? ActiveEllipse : CompleteEllipse;

            // Each circle sits inside a Grid used as the content of a borderless Button, so the
            // circle itself becomes the click target.
            var button = new Button();
            var grid = new Grid();
            
            button.Content = grid;
            
            mainGrid.ColumnDefinitions.Add(EllipseColumnDefinition);
            grid.Children.Add(item);
            Grid.SetColumn(button, 0);
            mainGrid.Children.Add(button);
            

            button.Background = (Brush)new BrushConverter().
                ConvertFrom("#00FFFFFF");
            grid.Background = (Brush)new BrushConverter()
                .ConvertFrom("#00FFFFFF");
            button.BorderThickness = new Thickness(0);
            // The button's Name carries its step number, and the click handler parses it back, so
            // the name must stay "stepButton" followed by the index.
            button.Name = "stepButton0";
            // Step 0 is clickable only when it is not the current step.
            if (_currentStepIndex != 0)
            {
                button.Cursor = Cursors.Hand;
                button.Click += (sender, args) =>
                {
                    // Recovers the index from the sender's name, e.g. "stepButton0" becomes "0"
                    // and then 0, and moves there, which rebuilds the whole grid.
                    var name = (sender as Button).Name;
                    var number = name.Replace("stepButton", string.Empty);
                    var index = Convert.ToInt32(number);
                    MoveToStep(index);
                };
            }

            // The template replaces the default Button chrome with a plain Border around the
            // content, so only the circle is drawn. It also keeps the background transparent while
            // the mouse is over the button.
            var temp = "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" "
                       + "TargetType=\"Button\"><Border><ContentPresenter/></Border>"
                       + "<ControlTemplate.Triggers><Trigger Property=\"IsMouseOver\" Value=\"True\"><Setter "
                       + "Property=\"Background\" Value=\"Transparent\" /></Trigger></ControlTemplate.Triggers>"
                       + "</ControlTemplate>";
            button.Template = (ControlTemplate)XamlReader.Parse(temp);
            
            // Starts at 1 because step 0 was placed above. Each pass adds one connector column and
            // one circle column.
            for (var i = 1; i < _steps.Count; i++)
            {
                mainGrid.ColumnDefinitions.Add(RectangleColumnDefinition);
                var rectangle = ConnectingRectangle;
                // For i = 2 the connector goes to column 3, and the circle below goes to column 4.
                Grid.SetColumn(rectangle, i * 2 - 1);
                mainGrid.Children.Add(rectangle);
                mainGrid.ColumnDefinitions.Add(EllipseColumnDefinition);
                // The current step gets the active circle, later steps the normal circle, and
                // earlier steps the completed circle.
                item = _currentStepIndex == i ? ActiveEllipse : _currentStepIndex < i ? NormalEllipse : CompleteEllipse;

                button = new Button();
                grid = new Grid();
            
                button.Content = grid;
                
                grid.Children.Add(item);
                Grid.SetColumn(button, i * 2);
                button.BorderThickness = new Thickness(0);

                // Both conditions hold together only when the current index is greater than i.
                // Only steps already passed get a name, a hand cursor and a click handler; the
                // current and later steps do not react to clicks.
                if (_currentStepIndex != i && _currentStepIndex >= i)
                {
                    button.Name = $"{"stepButton"}{i}";
                    var style = new Style { TargetType = button.GetType() };
                    var trigger = new Trigger
                    {
                        Property = UIElement.IsMouseOverProperty,
                        Value = true
                    };
                    trigger.Setters.Add(new Setter(Control.BackgroundProperty,
                        new SolidColorBrush(System.Windows.Media.Colors.Red)));
                    style.Triggers.Add(trigger);
                    style.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.Green)));

                    button.Cursor = Cursors.Hand;
                    // Same handler as for step 0: "stepButton3" yields index 3 and calls
                    // MoveToStep(3).
                    button.Click += (sender, args) =>
                    {
                        var name = (sender as Button).Name;
                        var number = name.Replace("stepButton", string.Empty);
                        var index = Convert.ToInt32(number);
                        MoveToStep(index);
                    };
                }

                temp = "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" "
                       + "TargetType=\"Button\"><Border><ContentPresenter/></Border>"
                       + "<ControlTemplate.Triggers><Trigger Property=\"IsMouseOver\" Value=\"True\"><Setter "
                       + "Property=\"Background\" Value=\"Transparent\" /></Trigger></ControlTemplate.Triggers>"
                       + "</ControlTemplate>";
                // The template is parsed again for each button, so each button gets its own
                // template instance.
                button.Template = (ControlTemplate)XamlReader.Parse(temp);
                mainGrid.Children.Add(button);
            }

            // The caller assigns the result to Representation; CreateGrid itself changes no state.
            return mainGrid;
        }

        /// <summary>
        ///     Navigates to next step
        /// </summary>
        public void Next()
        {
            // The index is incremented in place, and the new value is also passed to MoveToStep,
            // which stores it again and rebuilds the grid. When CanNext is false, nothing changes.
            if (CanNext)
                MoveToStep(++_currentStepIndex);
        }

        /// <summary>
        ///     Navigates to previous step
        /// </summary>
        public void Previous()
        {
            // Mirrors Next: decrements only when the current step is not step 0.
            if (CanPrevious)
                MoveToStep(--_currentStepIndex);
        }

        /// <summary>
        ///     Navigates to specific step
        /// </summary>
        /// <param name="stepIndex">Index of the step.</param>
        public void MoveToStep(int stepIndex)
        {
            // The index is stored as given. CurrentStep and the Can* properties assume it lies
            // between 0 and the last step.
            _currentStepIndex = stepIndex;
            // Assigning the rebuilt grid raises PropertyChanged, so a bound view swaps in the new
            // indicator.
            Representation = CreateGrid();
        }

        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raises the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // In this class it is raised only for Representation.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
