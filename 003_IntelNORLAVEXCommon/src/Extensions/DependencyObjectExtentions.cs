using Intel.NORLAVEX.Common.Resources;
using System;
using System.ComponentModel;
using System.Windows;

namespace Intel.NORLAVEX.Common.Extensions
{
    public static class DependencyObjectExtentions
    {
        /// <summary>
        /// Adds a binding valuechanged handler.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="handler">The handler.</param>
        /// <exception cref="System.ArgumentException"></exception>
        public static void AddValueChangedHandler(this DependencyObject dependencyObject, string propertyName, EventHandler handler)
        {
            // The property is found by name through TypeDescriptor. An unknown name throws
            // ArgumentException here, while removal silently does nothing.
            var property = TypeDescriptor.GetProperties(dependencyObject)[propertyName];
            if (property != null)
            {
                // Stays subscribed until RemoveValueChangedHandler is called with the same name
                // and the same handler instance.
                property.AddValueChanged(dependencyObject, handler);
            }
            else
            {
                throw new ArgumentException(string.Format(ErrorResources.InvalidValueChangedHandler, propertyName, dependencyObject));
            }
        }

        /// <summary>
        /// Removes a binding valuechanged handler.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="handler">The handler.</param>
        public static void RemoveValueChangedHandler(this DependencyObject dependencyObject, string propertyName, EventHandler handler)
        {
            var property = TypeDescriptor.GetProperties(dependencyObject)[propertyName];
            if (property != null)
            {
                property.RemoveValueChanged(dependencyObject, handler);
            }
        }
    }
}
