/*
 * Acts as the site of an IUbiVerbSource, so design-time code asking the site for
 * IMenuCommandService gets this object, whose Verbs come from the source. GetService answers only
 * that service. The members that add or remove commands do nothing. GlobalInvoke runs the verb
 * whose CommandID matches.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Valdera.Desktop.Design
{
    /// <summary>
    /// Design-time site of an IUbiVerbSource: through its menu command service the property grid
    /// shows the verbs of the object.
    /// </summary>
    public sealed class UbiVerbHelper : ISite, IMenuCommandService
    {
        private readonly IUbiVerbSource _source;

        public UbiVerbHelper(IUbiVerbSource source)
        {
            _source = source;
        }

        public IComponent Component
        {
            // Null when the source is not also an IComponent.
            get { return _source as IComponent; }
        }

        public IContainer Container
        {
            get { return null; }
        }

        public bool DesignMode
        {
            get { return true; }
        }

        public string Name { get; set; }

        public object GetService(Type serviceType)
        {
            // Every other service type gets null.
            return serviceType == typeof(IMenuCommandService) ? this : null;
        }

        /// <summary>The verbs of the source object.</summary>
        public DesignerVerbCollection Verbs
        {
            get { return _source.Verbs; }
        }

        public void AddCommand(MenuCommand command)
        {
        }

        public void AddVerb(DesignerVerb verb)
        {
        }

        public MenuCommand FindCommand(CommandID commandID)
        {
            // Reads the source's Verbs on each call, so the current collection is searched, and
            // the first matching verb wins.
            foreach (DesignerVerb verb in Verbs)
            {
                if (verb.CommandID.Equals(commandID))
                {
                    return verb;
                }
            }
            return null;
        }

        public bool GlobalInvoke(CommandID commandID)
        {
            // Gives false when no verb has this id; otherwise invokes the verb and gives true.
            MenuCommand command = FindCommand(commandID);
            if (command == null)
            {
                return false;
            }
            command.Invoke();
            return true;
        }

        public void RemoveCommand(MenuCommand command)
        {
        }

        public void RemoveVerb(DesignerVerb verb)
        {
        }

        public void ShowContextMenu(CommandID menuID, int x, int y)
        {
        }
    }
}
