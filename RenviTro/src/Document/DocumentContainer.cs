/*
 * Holds one document's model, its mode and owning profile, plus caller-supplied delegates: two
 * data loaders (a location list and a primary state string) and three handlers for added, updated
 * and deleted documents. The constructor sets the model, mode, profile and class flag. The two
 * Resister methods fill in the delegates afterwards. Reset drops the delegates and model but keeps
 * ProfileId and RequiresClass. The delegates are only stored here, and nothing in this class
 * invokes them.
 */
using RenviTro.Document;
using RenviTro.Dtos;
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace RenviTro.Document
{
    public class DocumentContainer
    {
        public int ProfileId { get; }
        public IDocumnet Model { get; private set; }
        public ModeType ModeType { get; private set; }
        public Func<string> PrimaryStateFunc { get; private set; }
        public Func<List<SelectionItem>> LocationsFunc { get; private set; }
        public Action<IDocumnet> OnAddedAction { get; private set; }
        public Action<IDocumnet> OnUpdatedAction { get; private set; }
        public Action<IDocumnet> OnDeletedAction { get; private set; }
        public bool RequiresClass { get; private set; }
        /// <summary>
        /// Replaces both loader delegates at once, so passing null for one clears it even if it was
        /// set earlier.
        /// </summary>
        public void ResisterDataLoader(Func<List<SelectionItem>> getLocations, Func<string> primaryStateFunc)
        {
            LocationsFunc = getLocations;
            PrimaryStateFunc = primaryStateFunc;
        }
        /// <summary>
        /// Replaces all three handlers together, and any handler left null is cleared.
        /// </summary>
        public void ResisterAction(Action<IDocumnet> onAddedAction, Action<IDocumnet> onUpdatedAction, Action<IDocumnet> onDeletedAction)
        {
            OnAddedAction = onAddedAction;
            OnUpdatedAction = onUpdatedAction;
            OnDeletedAction = onDeletedAction;
        }

        public DocumentContainer(int profileId, IDocumnet model, ModeType modeType, bool requiresClass = false)
        {
            Model = model;
            ModeType = modeType;
            ProfileId = profileId;
            RequiresClass = requiresClass;
        }

        /// <summary>
        /// ProfileId is get-only and cannot be cleared, and RequiresClass is left as it was, so a
        /// reset container still reports its profile and class flag.
        /// </summary>
        public void Reset()
        {
            LocationsFunc = null;
            PrimaryStateFunc = null;
            OnAddedAction = null;
            OnUpdatedAction = null;
            OnDeletedAction = null;
            Model = null;
            ModeType = ModeType.None;
        }
    }
}
