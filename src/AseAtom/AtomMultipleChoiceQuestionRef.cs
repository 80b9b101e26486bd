/*
 * Wraps a multiple-choice question atom so scripts can use it. The wrapper keeps the question it
 * was given and passes it to the AtomRef base.
 */
using System;
using PelteMex.AseActionCommon;
using PelteMex.Atom;

namespace PelteMex.AseAtom
{
	/// <summary>
	/// A multiple-choice question as scripts see it.
	/// </summary>
	[ActionAttr(null, "MCQ_this_DescriptionKey", ActionCategory.MultipleChoice)]
	public class AtomMultipleChoiceQuestionRef : AtomRef
	{
		public MultipleChoiceQuestion _question;

		public AtomMultipleChoiceQuestionRef(MultipleChoiceQuestion question)
			: base(question)
		{
			_question = question;
		}

		/// <summary>
		/// Returns null, not an exception, for an atom that is not a MultipleChoiceQuestion.
		/// </summary>
		public static AtomMultipleChoiceQuestionRef CreateFromAtom(Atom.Atom atom)
		{
			MultipleChoiceQuestion question = atom as MultipleChoiceQuestion;
			return question == null ? null : new AtomMultipleChoiceQuestionRef(question);
		}
	}
}
