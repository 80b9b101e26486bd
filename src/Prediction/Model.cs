using System;
using System.Linq;
using System.Text;

namespace PelteMex.Prediction
{
    /// <summary>
    /// Model is the base class for work that can be done in prediction. 
    /// The Model works in a given element space, either words or characters.
    /// The Model can act on an element list, return a list of elements, or return 
    /// samples from that element space.
    /// </summary>
    public class Model
    {
        #region Properties
        /// <summary>
        /// Accessor for a context that can be used by this model. 
        /// </summary>
        public Context LocalContext
        {
            get
            {
                // With no initial lexicon the shared static context is used, so every such model
                // sees the same context object.
                if (_initialLexicon == null)
                    return _staticContext;

                // Each lexicon carries its own prediction context, so models sharing a lexicon
                // share that context.
                return _initialLexicon.PredictContext;
            }
        }
        /// <summary>
        /// Accessor for a context that can be used by a model when no other context
        /// is available.
        /// </summary>
        public static Context StaticContext
        {
            get { return _staticContext; }
            set { _staticContext = value; }
        }
        /// <summary>
        /// Accessor for the tagger that models with class input share to tag the word context.
        /// </summary>
        public static Tagger StaticTagger
        {
            get { return _staticTagger; }
            set { _staticTagger = value; }
        }
        /// <summary>
        /// Returns true if the initial and final element types of the Model differ.
        /// </summary>
        public bool HasMixedElementTypes
        {
            get
            {
                // True whenever input and output types differ, including pairs that no conversion
                // handles; PrepareFinal and GenerateList reject those.
                return (InitialElementType == FinalElementType) ? false : true;
            }
        }
        /// <summary>
        /// Accessor that indicates whether the model requires initial word input that will
        /// be converted to final character output.
        /// </summary>
        public bool UseWordToCharacterConversion
        {
            get
            {
                // Only the exact pairing Word to Character counts; Character to Word is not a
                // conversion here.
                return (InitialElementType == ModelElementEnum.Word &&
                    FinalElementType == ModelElementEnum.Character);
            }
        }
        /// <summary>
        /// Accessor that indicates whether the model requires initial class input that will
        /// be converted to final word output.
        /// </summary>
        public bool UseClassToWordConversion
        {
            get
            {
                // Only the exact pairing Class to Word counts; Word to Class is not a conversion
                // here.
                return (InitialElementType == ModelElementEnum.Class && 
                    FinalElementType == ModelElementEnum.Word);
            }
        }
        /// <summary>
        /// For word sequence models, such as ngram, indicates whether the 
        /// input is words that are directly supplied, or something else, such
        /// as POS classes.
        /// </summary>
        public ModelElementEnum DirectElementType
        {
            get { return _directElementType; }
            set { _directElementType = value; }
        }
        /// <summary>
        /// Accessor for the type of initial input, words or characters.
        /// </summary>
        public ModelElementEnum InitialElementType
        {
            get { return _initialElementType; }
            set { _initialElementType = value; }
        }
        /// <summary>
        /// Accessor for the type of final output, words or characters.
        /// </summary>
        public ModelElementEnum FinalElementType
        {
            get { return _finalElementType; }
            set { _finalElementType = value; }
        }
        /// <summary>
        /// Accessor for the lexicon used by input to this model.
        /// </summary>
        public Lexicon InitialLexicon
        {
            get { return _initialLexicon; }
            set { _initialLexicon = value; }
        }
        /// <summary>
        /// Accessor for the lecicon used by output from this model.
        /// </summary>
        public Lexicon FinalLexicon
        {
            get { return _finalLexicon; }
            set { _finalLexicon = value; }
        }
        /// <summary>
        /// Accesor for the Best object on input to the model. The Best object consists
        /// of a list of Element objects that can be reordered, renormalized, added to, etc.
        /// </summary>
        public Best InitialBest
        {
            get { return _initialBest; }
            set { _initialBest = value; }
        }
        /// <summary>
        /// Accesor for the final Best object on output from the Model. The Best object 
        /// consists of a list of Element objects that can be reordered, renormalized, 
        /// added to, etc.
        /// </summary>
        public Best FinalBest
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _finalBest; }
            set { _finalBest = value; }
        }
        /// <summary>
        /// Accessor for the filename from which the model was loaded.
        /// </summary>
        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }
        /// <summary>
        /// For some models, such as ngram, the DropDepth indicates the number of elements
        /// of context that the model can depend on. All depths are enabled with the value
        /// of None.
        /// </summary>
        public int DropDepth
        {
            get { return _dropDepth; }
            set { _dropDepth = value; }
        }
        /// <summary>
        /// Model (like MultiModel) that contains this Model, or null.
        /// </summary>
        public Model MasterModel
        {
            get { return _masterModel; }
            set { _masterModel = value; }
        }
        /// <summary>
        /// MultiModel that contains this Model, or null.
        /// </summary>
        public Model ParentModel
        {
            get { return _parentModel; }
            set { _parentModel = value; }
        }
        /// <summary>
        /// Flag that, if true, means that searches for context can continue in the face 
        /// of unrecognized words in the context.
        /// </summary>
        public bool AllowMismatches
        {
            get { return _allowMismatches; }
            set { _allowMismatches = value; }
        }
        /// <summary>
        /// Flag that, if true, indicates that the initial context is being kept, not just the
        /// items that are expected to follow that context.
        /// </summary>
        public bool UseFullBest
        {
            get { return _useFullBest; }
            set { _useFullBest = value; }
        }
        /// <summary>
        /// Flag that indicates whether this model can be updated from training 
        /// input in a file.
        /// </summary>
        public bool IsUpdatable
        {
            get { return _isUpdatable; }
            set { _isUpdatable = value; }
        }
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }
        /// <summary>
        /// Flag that, if true, indicates that the model is valid for the current context. A
        /// model is invalid, for example, if it expects characters but none are available. A
        /// model is also invalid if it is a character model but has _allowMismatches set false
        /// and an unrecognized word in the context.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }
        /// <summary>
        /// The Length property indicates how deep into the initial Best object this 
        /// Model will search, and also gives an approximate indication of the amount
        /// of computation that is planned in the operations of this Model.
        /// </summary>
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }
        /// <summary>
        /// String name for this Model.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Probability that is assigned by this Model when only one input is to be processed. In 
        /// plural normal operation, probability is part of the FinalBest object.
        /// </summary>
        public double Probability
        {
            get { return _probability; }
            set { _probability = value; }
        }
        /// <summary>
        /// Weight assigned for this Model. (When in a MultiModel.)
        /// </summary>
        public double Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }
        /// <summary>
        /// Weight set for this Model by parent MultiModel.
        /// </summary>
        public double EffectiveWeight
        {
            get { return _effectiveWeight; }
            set { _effectiveWeight = value; }
        }
        /// <summary>
        /// This weight is the weight assigned for plural normal operation, may 
        /// differ from Weight. Usually this should just return Weight, the value
        /// set by the user.
        /// </summary>
        public double AdjustedWeight
        {
            // Reads Weight directly, so MultiModel weight sums are always based on the user-set
            // value and never on EffectiveWeight.
            get { return Weight; }
        }
        #endregion
        #region Protected
        protected double _effectiveWeight;
        protected string _name;
        protected string _filename;
        protected bool _isValid;
        protected bool _isUpdatable;
        protected bool _useFullBest;
        protected bool _allowMismatches;
        protected Model _parentModel;
        protected Model _masterModel;
        protected int _dropDepth;
        protected Best _initialBest;
        protected Best _finalBest;
        protected ModelElementEnum _initialElementType;
        protected ModelElementEnum _finalElementType;
        protected ModelElementEnum _directElementType;
        protected Lexicon _initialLexicon;
        protected Lexicon _finalLexicon;
        protected static Context _staticContext;
        protected static Tagger _staticTagger;
        /// <summary>
        /// Public static field with no initializer, so it is zero unless assigned; MultiModel
        /// compares DropDepth against it to mean no depth limit.
        /// </summary>
        public static int DropDepthNone;
        #endregion
        // Private value for the Weight property.
        protected double _weight = 1.0;
        // Private value for the Probability property.
        protected double _probability = 1.0;
        // Private value for the Length property.
        protected int _length = 25;
        // Private value for the Active property.
        protected bool _isActive = true;
        // Constructor for a named model.
        public Model(string name)
        {
            Name = name;
        }
        // Generic method for generating an output list for the model. This may be
        // called with or without a directItem in the case that this is a MultiModel.
        public virtual bool GenerateList(LexItem directItem, Validator validator)
        {
            // The base model never produces a list; derived models override this and set IsValid
            // themselves.
            IsValid = false;
            return false;
        }
        /// <summary>
        /// Prepare the final values for lexicons, element types, and best objects.
        /// </summary>
        /// <param name="lexicon">Lexicon supplied to the model.</param>
        public virtual void PrepareFinal(Lexicon lexicon)
        {
            // A lexicon set before this call is kept; the supplied one only fills an empty slot.
            if (InitialLexicon == null)
                InitialLexicon = lexicon;

            // Some models must operate internally at the character level, such as grapheme.
            if (InitialElementType == ModelElementEnum.Character ||
                InitialElementType == ModelElementEnum.Class)
            {
                // Character and class models keep the whole initial list, not just items following
                // the context.
                UseFullBest = true;
            }

            // None means unset; copying the final type keeps later conversions from treating
            // direct input as a different type.
            if (DirectElementType == ModelElementEnum.None)
            {
                // This will make the conversions simpler for ngram-like models.
                DirectElementType = FinalElementType;
            }
            else if (this is SingleModel && HasMixedElementTypes)
            {
                // A single model may only mix types as word input to character output; any other
                // mixed pairing throws here.
                if (UseWordToCharacterConversion == false)
                    throw new Exception("Can only map from words to characters from within a model");

                UseFullBest = true;
            }

            // Both branches build the same Best sized by Length, so UseFullBest has no effect on
            // construction here.
            if (UseFullBest)
                InitialBest = new Best(Length);
            else
                InitialBest = new Best(Length);

            if (Name != null)
                InitialBest.Name = Name;
            // Assigned even when InitialLexicon is still null, so callers must tolerate a Best
            // with no lexicon.
            InitialBest.LocalLexicon = InitialLexicon;

            // Only a MultiModel with mixed types gets a separate final list; every other model
            // shares one Best for input and output.
            if(!(this is SingleModel) && (HasMixedElementTypes))
            {
                if (UseWordToCharacterConversion)
                {
                    UseFullBest = true;
                    FinalLexicon = null;
                    // The output list holds converted elements (characters or words), not items of
                    // the input lexicon, so it has no lexicon and a fixed capacity of 500.
                    FinalBest = new Best(500);
                    FinalBest.LocalLexicon = FinalLexicon;
                }
                else if (UseClassToWordConversion)
                {
                    FinalLexicon = null;
                    FinalBest = new Best(500);
                    FinalBest.LocalLexicon = FinalLexicon;
                }
                else
                    throw new Exception("Cannot convert between indicated element types in MultiModel");
            }
            else
            {
                FinalLexicon = InitialLexicon;
                // Same object, not a copy: changes to InitialBest show up in FinalBest.
                FinalBest = InitialBest;
            }
        }
        public override string ToString()
        {
            StringBuilder doc = new StringBuilder();

            doc.AppendFormat(
                "    NAME: {0}\n",
                Name == null ? "Unknown" : Name);
            doc.AppendFormat(
                "    FILE: {0}\n",
                Filename == null ? "Unknown" : Filename);
            doc.AppendFormat(
                "  WEIGHT: {0}\n",
                Weight);
            doc.AppendFormat(
                "  LENGTH: {0}\n",
                Length);
            doc.AppendFormat(
                "    DROP: {0}\n",
                DropDepth);
            doc.AppendFormat(
                "  UPDATE: {0}\n",
                IsUpdatable);
            doc.AppendFormat(
                "  ACTIVE: {0}\n",
                IsActive);
            doc.AppendFormat(
                "    TYPE: {0}\n",
                FinalElementType);
            return doc.ToString();
        }
    }
}
