/*
 * Builds a quiz box from HotspotData_Quiz. SetQuiz fills in the question, clones the hidden answer
 * template once per answer, in data order or shuffled, and ends by calling ShowQuestion.
 * ShowQuestion resets every clone to active, clickable and the style's plain background, and stops
 * any resolve still running. A click starts the ResolveAnswer coroutine, which locks all buttons
 * and colours the chosen one. It then waits, recolours that button right or wrong, waits again and
 * raises the close request.
 */
using System.Collections;
using System.Collections.Generic;
using GalvaRio;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    /// <summary>
    /// Quiz question with one button per answer (named "Answer_" + index in the data). A chosen
    /// answer is marked active, judged right or wrong after resolveTimeMs, and the result stays for
    /// showResultTimeMs before the box asks to close.
    /// </summary>
    public class QuizBoxUIView : BaseBoxUIView
    {
        [Header("QuizBoxUIView")]
        [SerializeField] private Text questionText = null;
        [SerializeField] private Button answerButtonTemplate = null;

        private HotspotData_Quiz quizData;
        private readonly List<Button> answerButtons = new List<Button>();

        protected override void Awake()
        {
            base.Awake();
            // The template stays hidden so that only its clones appear as answers; each clone
            // copies this inactive state until ShowQuestion switches it on.
            answerButtonTemplate.gameObject.SetActive(false);
        }

        public void SetQuiz(HotspotData_Quiz newQuizData)
        {
            quizData = newQuizData;
            questionText.text = quizData.questionText.text;
            questionText.color = quizData.questionText.textColor;

            // order holds answer indices, for example 0, 1, 2 for three answers. Shuffling
            // reorders only these indices, not the data, so each button still names and resolves
            // its own data index.
            List<int> order = new List<int>();
            for (int i = 0; i < quizData.answers.Count; i++)
                order.Add(i);
            if (quizData.shuffleAnswers)
                GalvaRioUtility.RandomizeList(order);

            foreach (int index in order)
            {
                Button answerButton = Instantiate(answerButtonTemplate, answerButtonTemplate.transform.parent, false);
                answerButton.name = "Answer_" + index;
                Text answerText = answerButton.GetComponentInChildren<Text>(true);
                if (answerText != null)
                {
                    answerText.text = quizData.answers[index].text;
                    answerText.color = quizData.answerStyle.textColor;
                }
                // index and answerButton are new variables on each pass of the loop, so each
                // listener captures its own answer and button.
                answerButton.onClick.AddListener(() => StartCoroutine(ResolveAnswer(index, answerButton)));
                answerButtons.Add(answerButton);
            }
            ShowQuestion();
        }

        /// <summary>
        /// Back to the unanswered state; called on every opening.
        /// </summary>
        public void ShowQuestion()
        {
            // Stopping coroutines cancels a resolve that is still waiting, so a reopened box is
            // not closed by an answer from an earlier opening.
            StopAllCoroutines();
            foreach (Button answerButton in answerButtons)
            {
                answerButton.gameObject.SetActive(true);
                answerButton.interactable = true;
                SetButtonColor(answerButton, quizData.answerStyle.textBackgroundColor);
            }
        }

        private IEnumerator ResolveAnswer(int index, Button chosenButton)
        {
            // Locking every button keeps a second click from starting another resolve while this
            // one runs; only ShowQuestion unlocks them again.
            answerButtons.ForEach(x => x.interactable = false);
            SetButtonColor(chosenButton, quizData.answerStyle.activeBackgroundColor);
            // Times are in milliseconds; for example, resolveTimeMs 1500 waits 1.5 seconds before
            // the answer is judged.
            yield return new WaitForSeconds(quizData.resolveTimeMs / 1000f);

            bool isCorrect = quizData.answers[index].isCorrect;
            Debug.LogFormat("QuizBoxUIView.ResolveAnswer(): answer {0} \"{1}\" is {2}", index, quizData.answers[index].text, isCorrect ? "right" : "wrong");
            SetButtonColor(chosenButton, isCorrect ? quizData.answerStyle.rightBackgroundColor : quizData.answerStyle.wrongBackgroundColor);
            yield return new WaitForSeconds(quizData.showResultTimeMs / 1000f);

            OnCloseRequestTriggered();
        }

        private static void SetButtonColor(Button targetButton, Color newColor)
        {
            // A button without a target graphic is left uncoloured, with no error.
            if (targetButton.targetGraphic != null)
                targetButton.targetGraphic.color = newColor;
        }
    }
}
