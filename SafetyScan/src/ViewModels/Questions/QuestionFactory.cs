/*
 * Builds the right question view model for an inspection by matching its QuestionTypeId against
 * one prototype of each public, concrete QuestionBase subclass in the assembly. The prototype list
 * is static and is built on the first construction by creating each subclass with a null
 * inspection. Every subclass therefore needs a public constructor that takes a single Inspection
 * and tolerates null.
 */
using SafetyScan.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SafetyScan.ViewModels.Questions
{
    public class QuestionFactory : IQuestionFactory
    {
        static IReadOnlyList<QuestionBase> _QuestionTypes;

        public QuestionFactory()
        {
            if (_QuestionTypes == null)
            {
                GetAllQuestionTypes();
            }
        }

        public QuestionBase GetQuestionForInspection(Inspection inspection)
        {
            var matchingQuestion = _QuestionTypes.FirstOrDefault(x => x.QuestionTypeId == inspection.QuestionTypeId);
            if (matchingQuestion == null)
            {
                return null;
            }

            // This creates a fresh instance of the matched type for this inspection, so the shared
            // prototypes are never handed out.
            return (QuestionBase) Activator.CreateInstance(matchingQuestion.GetType(), inspection);
        }

        void GetAllQuestionTypes()
        {
            var itemType = typeof(QuestionBase);
            _QuestionTypes = itemType.Assembly.ExportedTypes
                                            .Where(x => itemType.IsAssignableFrom(x)
                                                        && (!x.IsInterface && !x.IsAbstract))
                                            .Select(x => Activator.CreateInstance(x, new object[] { null }))
                                            .Cast<QuestionBase>()
                                            .ToList();
        }
    }
}
