using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;

namespace FenraVel.Models.Base
{
    /// <summary>
    /// Base of every model: change notification and validation errors kept per property.
    /// Subclasses add their rules in ValidateEntity through AddError and RemoveError; HasErrors is
    /// true while any error stands, and callers do not save an entity that has errors.
    /// </summary>
    [DataContract(Namespace = "http://FenraVel.example/FenraVel")]
    public abstract class CustomModelBase : INotifyPropertyChanged
    {
        private Dictionary<string, List<string>> _errors;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool HasErrors => ErrorTable.Any(e => e.Value.Count > 0);

        private Dictionary<string, List<string>> ErrorTable =>
            _errors ?? (_errors = new Dictionary<string, List<string>>());

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            PropertyChangedFinished(propertyName);
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var member = propertyExpression.Body as MemberExpression;
            RaisePropertyChanged(member?.Member.Name);
        }

        /// <summary>
        /// Runs after the PropertyChanged event of a property has been raised.
        /// </summary>
        public virtual void PropertyChangedFinished(string propertyName)
        {
        }

        /// <summary>
        /// Checks the whole entity; subclasses add their rules and call the base.
        /// </summary>
        public virtual void ValidateEntity()
        {
        }

        /// <summary>
        /// Records a message against a property once. Messages that prevent saving are listed
        /// before the others.
        /// </summary>
        public void AddError(string propertyName, string error, bool preventSave = true)
        {
            if (!ErrorTable.TryGetValue(propertyName, out var list))
            {
                list = new List<string>();
                ErrorTable[propertyName] = list;
            }

            if (list.Contains(error))
                return;

            if (preventSave)
                list.Insert(0, error);
            else
                list.Add(error);

            RaisePropertyChanged(nameof(HasErrors));
        }

        public void RemoveError(string propertyName, string error)
        {
            if (!ErrorTable.TryGetValue(propertyName, out var list))
                return;

            if (!list.Remove(error))
                return;

            if (list.Count == 0)
                ErrorTable.Remove(propertyName);

            RaisePropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// The messages of one property, each on its own line after the label; null when the
        /// property has none.
        /// </summary>
        public string GetPropertyErrorsAsString(string propertyName, string propertyLabel)
        {
            if (!ErrorTable.TryGetValue(propertyName, out var list) || list.Count == 0)
                return null;

            var text = new StringBuilder();
            foreach (var error in list)
            {
                text.Append(propertyLabel);
                text.Append(": ");
                text.AppendLine(error);
            }

            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// Every message of the entity, separated by a blank.
        /// </summary>
        public string GetAllErrorsAsString()
        {
            return string.Join(" ", ErrorTable.SelectMany(e => e.Value));
        }

        /// <summary>
        /// Copies every stored value ([DataMember]) of the source onto this instance, through the
        /// setters. Lists and models held are copied too, so editing the copy leaves the source
        /// unchanged.
        /// </summary>
        public void CopyFrom(CustomModelBase source)
        {
            // Base-class values first, so a setter that depends on them (e.g. an end kept after
            // its start) sees them already copied.
            foreach (var property in source.GetType().GetRuntimeProperties().OrderBy(p => Depth(p.DeclaringType)))
            {
                if (property.GetCustomAttribute<DataMemberAttribute>() == null || !property.CanRead || !property.CanWrite ||
                    property.GetIndexParameters().Length > 0)
                    continue;

                property.SetValue(this, CopyValue(property.GetValue(source)));
            }
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (var t = type; t != null; t = t.GetTypeInfo().BaseType)
                depth++;
            return depth;
        }

        private static object CopyValue(object value)
        {
            if (value is CustomModelBase model)
            {
                var copy = (CustomModelBase)Activator.CreateInstance(model.GetType());
                copy.CopyFrom(model);
                return copy;
            }

            if (value is IList list && !(value is Array))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(CopyValue(item));
                return copy;
            }

            return value;
        }
    }
}
