using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Stingray.Utils.API
{
    /// <summary>
    /// Ties a page's view model to the page and its behaviours: each Bind call follows one
    /// property of the view model, named by an expression, and calls back with its old and new
    /// values. Callbacks run on the thread that raises the change. Dispose ends every binding.
    /// </summary>
    public class Binding : IDisposable
    {
        public Binding(INotifyPropertyChanged viewModel)
        {
            model = viewModel;
        }

        #region Methods

        /// <summary>
        /// Calls onChanged at once with (default, current value), then with (old, new) each time
        /// the view model reports the property as changed.
        /// </summary>
        /// <typeparam name="TModel">The view model's type or one of its interfaces.</typeparam>
        public void Bind<TModel, TValue>(Expression<Func<TModel, TValue>> property, Action<TValue, TValue> onChanged)
        {
            string propertyName = GetPropertyName(property);
            Func<TModel, TValue> getValue = property.Compile();
            TModel typedModel = (TModel)model;
            TValue current = getValue(typedModel);

            PropertyChangedEventHandler handler = (sender, args) =>
            {
                if (IsProperty(args, propertyName))
                {
                    TValue old = current;
                    current = getValue(typedModel);
                    onChanged(old, current);
                }
            };
            model.PropertyChanged += handler;
            unbinders.Add(() => model.PropertyChanged -= handler);

            onChanged(default(TValue), current);
        }

        /// <summary>
        /// Like BindCollection with old and new values, for a callback that reads the view model
        /// itself.
        /// </summary>
        public void BindCollection<TModel>(Expression<Func<TModel, object>> property, Action onChanged)
        {
            BindCollection<TModel, object>(property, (old, value) => onChanged());
        }

        /// <summary>
        /// Like Bind, and also calls onChanged with (list, list) each time the current list raises
        /// CollectionChanged; when the property is given another list, the binding follows the
        /// new one.
        /// </summary>
        public void BindCollection<TModel, TValue>(Expression<Func<TModel, TValue>> property, Action<TValue, TValue> onChanged)
        {
            TValue current = default(TValue);

            NotifyCollectionChangedEventHandler listHandler = (sender, args) => onChanged(current, current);

            Action<TValue> follow = list =>
            {
                INotifyCollectionChanged oldList = current as INotifyCollectionChanged;
                if (oldList != null)
                {
                    oldList.CollectionChanged -= listHandler;
                }

                current = list;

                INotifyCollectionChanged newList = list as INotifyCollectionChanged;
                if (newList != null)
                {
                    newList.CollectionChanged += listHandler;
                }
            };

            // The list is followed before the callback runs, so a change made by the callback
            // itself is reported too.
            Bind<TModel, TValue>(property, (old, value) =>
            {
                follow(value);
                onChanged(old, value);
            });
            unbinders.Add(() => follow(default(TValue)));
        }

        /// <summary>
        /// Ends every binding; no callback runs afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (Action unbind in unbinders)
            {
                unbind();
            }
            unbinders.Clear();
        }

        private static string GetPropertyName(LambdaExpression property)
        {
            Expression body = property.Body;

            // A value returned as object is wrapped in a conversion.
            UnaryExpression conversion = body as UnaryExpression;
            if (conversion != null && (conversion.NodeType == ExpressionType.Convert || conversion.NodeType == ExpressionType.ConvertChecked))
            {
                body = conversion.Operand;
            }

            MemberExpression member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("Binding: the expression must name a property of the view model, as in model => model.Name.", "property");
            }

            return member.Member.Name;
        }

        private static bool IsProperty(PropertyChangedEventArgs args, string propertyName)
        {
            // An empty name means that every property may have changed.
            return string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == propertyName;
        }

        #endregion

        private readonly INotifyPropertyChanged model;
        private readonly List<Action> unbinders = new List<Action>();
    }
}
