// Stand-in for StrangeIoC's commands and command binder (strange.extensions.command), written for this project from its callers.
using System;
using System.Collections.Generic;
using strange.extensions.injector.impl;
using strange.extensions.signal.api;

namespace strange.extensions.command.impl
{
    public class Command
    {
        internal CommandSequence sequence;
        internal bool executing;
        private bool retained;

        public virtual void Execute()
        {
        }

        // Holds the commands after this one until Release.
        public void Retain()
        {
            retained = true;
        }

        public void Release()
        {
            if (!retained)
                return;
            retained = false;
            if (!executing && sequence != null)
                sequence.Next();
        }

        internal bool holdsSequence
        {
            get { return retained; }
        }
    }

    // One run of a binding's commands for one dispatch.
    internal class CommandSequence
    {
        private readonly CommandBinder binder;
        private readonly Type[] commands;
        private readonly Type[] argTypes;
        private readonly object[] args;
        private int index;

        public CommandSequence(CommandBinder binder, Type[] commands, Type[] argTypes, object[] args)
        {
            this.binder = binder;
            this.commands = commands;
            this.argTypes = argTypes;
            this.args = args;
        }

        /// <summary>
        /// Bindings here always run as a sequence, so a retained command holds back every command
        /// after it. In StrangeIoC that happens only for bindings marked InSequence; other bindings
        /// start all their commands at once.
        /// </summary>
        public void Next()
        {
            while (index < commands.Length)
            {
                Command command = (Command)Activator.CreateInstance(commands[index++], true);
                command.sequence = this;
                binder.injectionBinder.Inject(command, argTypes, args);
                command.executing = true;
                try
                {
                    command.Execute();
                }
                finally
                {
                    command.executing = false;
                }
                if (command.holdsSequence)
                    return;
            }
        }
    }

    public class CommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();
        internal bool once;
        internal IBaseSignal signal;
        internal Action<object[]> trigger;

        public CommandBinding To<T>() where T : Command
        {
            commands.Add(typeof(T));
            return this;
        }

        // Drops the binding when its signal is first dispatched.
        public CommandBinding Once()
        {
            once = true;
            return this;
        }
    }

    public class CommandBinder
    {
        public readonly InjectionBinder injectionBinder;
        private readonly Dictionary<Type, CommandBinding> bindings = new Dictionary<Type, CommandBinding>();

        public CommandBinder(InjectionBinder injectionBinder)
        {
            this.injectionBinder = injectionBinder;
        }

        public CommandBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        // Listens to the signal instance the injection binder hands out (bound as a singleton if it is not bound).
        public CommandBinding Bind(Type signalType)
        {
            CommandBinding binding;
            if (bindings.TryGetValue(signalType, out binding))
                return binding;
            if (injectionBinder.GetBinding(signalType) == null)
                injectionBinder.Bind(signalType).ToSingleton();
            binding = new CommandBinding();
            binding.signal = (IBaseSignal)injectionBinder.GetInstance(signalType);
            binding.trigger = args =>
            {
                if (binding.once)
                    Unbind(signalType);
                new CommandSequence(this, binding.commands.ToArray(), binding.signal.GetTypes(), args).Next();
            };
            binding.signal.AddRawListener(binding.trigger);
            bindings[signalType] = binding;
            return binding;
        }

        public void Unbind(Type signalType)
        {
            CommandBinding binding;
            if (bindings.TryGetValue(signalType, out binding))
            {
                binding.signal.RemoveRawListener(binding.trigger);
                bindings.Remove(signalType);
            }
        }

        internal void UnbindAll()
        {
            foreach (Type t in new List<Type>(bindings.Keys))
                Unbind(t);
        }
    }
}
