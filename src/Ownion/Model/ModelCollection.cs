/*
 * Stores models in a list and finds them by type, matching subtypes too; several models of one
 * type are reached by their order among the matches.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Ownion.Model
{
    public class ModelCollection
    {
        List<IModel> _models = new List<IModel>();
        public List<IModel> models
        {
            get
            {
                return _models;
            }
        }

        public void AddModel<T>() where T : IModel, new()
        {
            // If a model of this type already exists it is reset rather than added, so AddModel
            // never adds a second one.
            foreach(IModel model in _models)
            {
                if (model is T)
                {
                    model.Reset();
                    return;
                }
            }
            _models.Add(new T());
        }
        public void DuplicateModel<T>() where T : IModel, new()
        {
            // Adds another instance only when one already exists; with none present nothing is
            // added.
            if (GetModel<T>() != null)
                _models.Add(new T());
        }
        public void RemoveModel<T>() where T : IModel, new()
        {
            foreach (IModel model in _models)
            {
                if (model is T)
                {
                    _models.Remove(model);
                    return;
                }
            }
        }


        public T GetModel<T>() where T : IModel
        {
            foreach (IModel model in _models)
            {
                if (model is T)
                    return (T)model;
            }
            return default(T);
        }

        public T GetDuplicate<T>(int index) where T : IModel
        {
            foreach(IModel model in _models)
            {
                // The decrement runs only for matching models, so index counts among them: for
                // index 1 the first match tests 1 and leaves 0, and the second match is returned.
                if (model is T && index-- == 0)
                {
                    return (T)model;
                }
            }
            return default(T);
        }

        public void Dispose()
        {
            for(int A = 0; A < _models.Count; A ++)
                _models[A].Destroy();
            _models.Clear();

        }
    }
}
